using System;

namespace RallaLin.database
{
	/// <summary>
	/// On a mapped property: NullValue is the in-memory value that insertIntoDB and updateToDB
	/// write as SQL null, for example 0 for an optional foreign key.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class GynFieldAttribute : Attribute
	{
		public object NullValue { get; private set; }
		
		public GynFieldAttribute(object nullValue)
		{
			this.NullValue = nullValue;
		}
	}
}
