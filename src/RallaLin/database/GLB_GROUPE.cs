/*
 * Maps one GLB_GROUPE row onto named properties and adds a rule that blocks deleting a group still
 * in use. Constructors forward to GynData, which resets defaults before loading.
 */
using System.Xml.Linq;
using System.Data.Common;
using System.Collections.Generic;

namespace RallaLin.database
{
	[GynTable("GLB_GROUPE","code_groupe",true)]
	public class GLB_GROUPE : GynData,IGynData
	{
		public int code_groupe { get; set;}
		public string lib_groupe { get; set;}
		public int est_medecin { get; set;}
		public int ordre { get; set;}
		public int inactif { get; set;}
		/// <summary>
		/// Displays the group by its lib_groupe text, which is an empty string after default
		/// initialisation.
		/// </summary>
		public override string ToString()
		{
			return lib_groupe;
		}
		public GLB_GROUPE() : base()
		{
		}
		public GLB_GROUPE(int pkID) : base(pkID)
		{
		}
		public GLB_GROUPE(XElement item) : base(item)
		{
		}
		public GLB_GROUPE(Connexion pCnx) : base(pCnx)
		{
		}
		public GLB_GROUPE(Connexion pCnx,int pkID) : base(pCnx,pkID)
		{
		}
		public GLB_GROUPE(DbDataReader reader) : base(reader)
		{
		}
		public GLB_GROUPE(Connexion pCnx,DbDataReader reader) : base(pCnx,reader)
		{
		}
		public GLB_GROUPE(DbDataReader reader,Dictionary<string,int>fields) : base(reader,fields)
		{
		}
		public GLB_GROUPE(Connexion pCnx,DbDataReader reader,Dictionary<string,int>fields) : base(pCnx,reader,fields)
		{
		}
		
		/// <summary>
		/// Vetoes deletion while any GLB_MEDECIN row still holds this code_groupe, counted through
		/// cnx inside the given transaction. GynData.deleteFromDB does not call this check, so
		/// callers must ask it first.
		/// </summary>
		public override bool alloToDeleteFromDB(DbTransaction transac)
		{
			if (this.cnx.LookUpNumeric(transac, string.Format("select count(*) from GLB_MEDECIN where code_groupe = {0}", this.code_groupe)) > 0) {
				return false;
			}
			return true;
		}
	}
}
