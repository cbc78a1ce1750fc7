/*
 * Holds an int id and eight string properties for one record. The IGynData operations come from
 * the GynData base, since the class defines none of them itself. Each constructor forwards its
 * arguments unchanged to the matching base constructor and adds nothing. Building from a key, XML,
 * a reader or a column map therefore behaves as the base defines.
 */
using RallaLin.database;
using System;
using System.Collections.Generic;


using System.Xml.Linq;

namespace RallaLin.database
{
	[GynTable("FSE_EXECUTANT", "id",true)]
	public class FSE_EXECUTANT : GynData, IGynData
	{

		public Int32 id { get; set; }
		public string nom { get; set; }
		public string prenom { get; set; }
		public string numero { get; set; }
		public string cle { get; set; }
		public string specialite { get; set; }
		public string zone_tarifaire { get; set; }
		public string mode_exercice { get; set; }
		public string code_convention { get; set; }
		/// <summary>
		/// Returns the runtime type name, FSE_EXECUTANT here, rather than any property values.
		/// </summary>
		public override string ToString()
		{
			return GetType().Name;
		}
		public FSE_EXECUTANT()
        {
        }
        public FSE_EXECUTANT(int pkID) : base(pkID)
        {
        }
        public FSE_EXECUTANT(XElement item) : base(item)
        {
        }
        public FSE_EXECUTANT(Connexion pCnx) : base(pCnx)
        {
        }
        public FSE_EXECUTANT(Connexion pCnx, int pkID) : base(pCnx,pkID)
        {
        }
        public FSE_EXECUTANT(System.Data.Common.DbDataReader reader) : base(reader)
        {
        }
        public FSE_EXECUTANT(Connexion pCnx, System.Data.Common.DbDataReader reader) : base(pCnx,reader)
        {
        }
        public FSE_EXECUTANT(System.Data.Common.DbDataReader reader, Dictionary<string,int> fields) : base(reader,fields)
        {
        }
        public FSE_EXECUTANT(Connexion pCnx, System.Data.Common.DbDataReader reader, Dictionary<string, int> fields) : base(pCnx,reader, fields)
        {
        }
    }
}
