/*
 * Maps one row of the FSE_FACTURE_TYPE table, keyed on id according to its GynTable attribute, to
 * public properties. Every constructor forwards its arguments unchanged to the matching GynData
 * constructor. Whatever reading from a key, an XElement or a DbDataReader with an optional field
 * map involves therefore happens in GynData.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Data.Common;

namespace RallaLin.database
{
    [GynTable("FSE_FACTURE_TYPE", "id", true)]
    public class FSE_FACTURE_TYPE : GynData, IGynData
    {
        public int id { get; set; }
        public int code_patient { get; set; }
        public int code_medecin { get; set; }
        public int ordre { get; set; }
        public string libelle { get; set; }
        public string libelle_actes { get; set; }
        public Decimal fse_montant { get; set; }
        /// <summary>
        /// Raw bytes that FSE_FACTURE_TYPEex decodes as INI-style text holding the Prestation
        /// lines.
        /// </summary>
        public Byte[] fse_empreinte { get; set; }
        public DateTime date_acte { get; set; }
    
        /// <summary>
        /// Returns only the runtime type name, not any field value; FSE_FACTURE_TYPEex overrides it
        /// to return libelle_actes.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }

        public FSE_FACTURE_TYPE()
            : base()
        {
        }

        public FSE_FACTURE_TYPE(int pkID)
            : base(pkID)
        {
        }
        public FSE_FACTURE_TYPE(XElement item)
            : base(item)
        {
        }
        public FSE_FACTURE_TYPE(Connexion pCnx)
            : base(pCnx)
        {
        }
        public FSE_FACTURE_TYPE(Connexion pCnx, int pkID)
            : base(pCnx, pkID)
        {
        }
        public FSE_FACTURE_TYPE(DbDataReader reader)
            : base(reader)
        {
        }
        public FSE_FACTURE_TYPE(Connexion pCnx, DbDataReader reader)
            : base(pCnx, reader)
        {
        }
        public FSE_FACTURE_TYPE(DbDataReader reader, Dictionary<string, int> fields)
            : base(reader, fields)
        {
        }
        public FSE_FACTURE_TYPE(Connexion pCnx, DbDataReader reader, Dictionary<string, int> fields)
            : base(pCnx, reader, fields)
        {
        }
        
    }

}
