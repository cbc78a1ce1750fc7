/*
 * Maps one row of the ACL_MEDECIN table onto four int properties matched by name. Every
 * constructor forwards to GynData, which resets the properties to their defaults before loading
 * from a key, XML, a reader or the database.
 */
using System.Xml.Linq;
using System.Data.Common;
using System.Collections.Generic;

namespace RallaLin.database
{
	[GynTable("ACL_MEDECIN","code_acl_medecin",true)]
	public class ACL_MEDECIN : GynData,IGynData
	{
		public int code_acl_medecin { get; set;}
		public int code_medecin { get; set;}
		public int code_medauth { get; set;}
		public int code_groupe { get; set;}
		/// <summary>
		/// Returns the type name, "ACL_MEDECIN", rather than any column value, so every instance
		/// displays the same text.
		/// </summary>
		public override string ToString()
		{
			return GetType().Name;
		}
		public ACL_MEDECIN() : base()
		{
		}
		public ACL_MEDECIN(int pkID) : base(pkID)
		{
		}
		public ACL_MEDECIN(XElement item) : base(item)
		{
		}
		public ACL_MEDECIN(Connexion pCnx) : base(pCnx)
		{
		}
		public ACL_MEDECIN(Connexion pCnx,int pkID) : base(pCnx,pkID)
		{
		}
		public ACL_MEDECIN(DbDataReader reader) : base(reader)
		{
		}
		public ACL_MEDECIN(Connexion pCnx,DbDataReader reader) : base(pCnx,reader)
		{
		}
		public ACL_MEDECIN(DbDataReader reader,Dictionary<string,int>fields) : base(reader,fields)
		{
		}
		public ACL_MEDECIN(Connexion pCnx,DbDataReader reader,Dictionary<string,int>fields) : base(pCnx,reader,fields)
		{
		}
	}
}
