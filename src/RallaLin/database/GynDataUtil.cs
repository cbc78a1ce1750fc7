using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

namespace RallaLin.database
{
	public static class GynDataUtil
	{
		/// <summary>
		/// One byte a character both ways, so any bytes come back as they were and accented
		/// text matches the databases' ISO8859_1 character set.
		/// </summary>
		private static readonly Encoding TextEncoding = Encoding.GetEncoding("ISO-8859-1");
		
		/// <summary>
		/// Column name to ordinal, matched without regard to case: Firebird reports CODE_GROUPE
		/// for the property code_groupe.
		/// </summary>
		public static Dictionary<string,int> fieldsList(DbDataReader reader)
		{
			var fields = new Dictionary<string,int>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < reader.FieldCount; i++) {
				if (!fields.ContainsKey(reader.GetName(i))) {
					fields.Add(reader.GetName(i),i);
				}
			}
			return fields;
		}
		
		public static bool CanRead(Dictionary<string,int> fields, DbDataReader reader, string name)
		{
			return fields.ContainsKey(name) && !reader.IsDBNull(fields[name]);
		}
		
		public static string BytesToString(byte[] value)
		{
			return TextEncoding.GetString(value);
		}
		
		public static byte[] StringToBytes(string value)
		{
			return TextEncoding.GetBytes(value);
		}
	}
}
