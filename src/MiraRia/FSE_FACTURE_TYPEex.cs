using RallaLin.database;
using RallaLin.library;
using System;
using System.Xml.Serialization;
using System.Data.Common;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows.Forms;

namespace MiraRia
{
    [GynTable("FSE_FACTURE_TYPE", "id", true)]
    public class FSE_FACTURE_TYPEex : RallaLin.database.FSE_FACTURE_TYPE
    {
        /// <summary>
        /// Not set anywhere in this class, and excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public bool needToSave;

        /// <summary>
        /// Filled only by LoadPrestations and excluded from XML serialization, so it is empty until
        /// that call.
        /// </summary>
        [XmlIgnore]
        public List<PrestationItem> Prestations = new List<PrestationItem>();

        public FSE_FACTURE_TYPEex()
        {
        }
        public FSE_FACTURE_TYPEex(int pkID)
            : base(pkID)
        {
        }
        public FSE_FACTURE_TYPEex(XElement item)
            : base(item)
        {
        }
        public FSE_FACTURE_TYPEex(Connexion pCnx)
            : base(pCnx)
        {
        }
        public FSE_FACTURE_TYPEex(Connexion pCnx, int pkID)
            : base(pCnx, pkID)
        {
        }
        public FSE_FACTURE_TYPEex(DbDataReader reader)
            : base(reader)
        {
        }
        public FSE_FACTURE_TYPEex(Connexion pCnx, DbDataReader reader)
            : base(pCnx, reader)
        {
        }
        public FSE_FACTURE_TYPEex(DbDataReader reader, Dictionary<string, int> fields)
            : base(reader, fields)
        {
        }
        public FSE_FACTURE_TYPEex(Connexion pCnx, DbDataReader reader, Dictionary<string, int> fields)
            : base(pCnx, reader, fields)
        {
        }

        /// <summary>
        /// Appends to Prestations without clearing it, so calling this twice duplicates every line.
        /// </summary>
        public void LoadPrestations()
        {
            string CurrentSection = "Prestation";

            IniFile _iniFile = new IniFile();
            _iniFile.LoadFromString(GynDataUtil.BytesToString(this.fse_empreinte),
                                         encode: false);

            // The number of '+'-separated Quantite values sets the line count; "1+2" gives two
            // lines. Each other key must hold at least as many values, or indexing throws
            // IndexOutOfRangeException. An empty Quantite still yields one line.
            int iCount = _iniFile.GetKeyValue(CurrentSection, "Quantite").Split('+').Length;
            for (int i = 0; i < iCount; i++)
            {
                PrestationItem newPrestation = new PrestationItem();
                // Each key is re-read and re-split on every pass, so values are matched by
                // position across keys.
                newPrestation.Quantite = LibString.ToDecimal(_iniFile.GetKeyValue(CurrentSection, "Quantite").Split('+')[i]);
                newPrestation.Code = _iniFile.GetKeyValue(CurrentSection, "Code").Split('+')[i];
                newPrestation.Coefficient = LibString.ToDecimal(_iniFile.GetKeyValue(CurrentSection, "Coefficient").Split('+')[i]);
                newPrestation.Montant_honoraires = LibString.ToDecimal(_iniFile.GetKeyValue(CurrentSection, "Montant_honoraires").Split('+')[i]);
                newPrestation.Qualificatif_depense = _iniFile.GetKeyValue(CurrentSection, "Qualificatif_depense").Split('+')[i];
                newPrestation.Code_CCAM = _iniFile.GetKeyValue(CurrentSection, "Code_CCAM").Split('+')[i];
                newPrestation.Modificateurs_CCAM = _iniFile.GetKeyValue(CurrentSection, "Modificateurs_CCAM").Split('+')[i];
                newPrestation.Code_suppl_CCAM = _iniFile.GetKeyValue(CurrentSection, "Code_suppl_CCAM").Split('+')[i];
                newPrestation.Code_affine = _iniFile.GetKeyValue(CurrentSection, "Code_affine").Split('+')[i];

                this.Prestations.Add(newPrestation);
            }
        }

        public string SaveToString()
        {
            // Always returns an empty string; no snapshot is written back.
            return string.Empty;
        }

        /// <summary>
        /// Lists show the act labels instead of the base class's type name.
        /// </summary>
        public override string ToString()
        {
            return this.libelle_actes;
        }
    }
}
