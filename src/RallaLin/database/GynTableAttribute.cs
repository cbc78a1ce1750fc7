using System;

namespace RallaLin.database
{
	/// <summary>
	/// Maps a GynData record to its table: TableName is the table, KeyName the int key column
	/// (the property of the same name).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class GynTableAttribute : Attribute
	{
		public string TableName { get; private set; }
		public string KeyName { get; private set; }
		/// <summary>
		/// True when the database makes the key of a new row: an AUTO_INCREMENT column on MySQL,
		/// the generator "G" + table name on Firebird, as GynData.insertIntoDB expects.
		/// </summary>
		public bool AutoIncrement { get; private set; }
		
		public GynTableAttribute(string tableName, string keyName, bool autoIncrement)
		{
			this.TableName = tableName;
			this.KeyName = keyName;
			this.AutoIncrement = autoIncrement;
		}
	}
}
