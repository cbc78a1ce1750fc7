/*
 * Extends the table record with a list of lines kept in the fse_empreinte bytes as INI-style text,
 * where the Prestation section stores each field as one key holding every line's value joined by
 * '+'. LoadPrestations decodes the bytes and splits those keys into Prestations. SaveToString
 * decodes the same bytes again, overwrites that section from Prestations and returns the new text
 * without storing it. The returned text reaches fse_empreinte only if a caller writes it there.
 */
using RallaLin.database;
using RallaLin.library;
using System;
using System.Globalization;
using System.Linq;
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
        [XmlIgnore]
        public bool needToSave;

        /// <summary>
        /// XmlSerializer skips this list, so after deserialization it is empty until
        /// LoadPrestations rebuilds it from fse_empreinte.
        /// </summary>
        [XmlIgnore]
        public List<PrestationItem> Prestations = new List<PrestationItem>();

        /// <summary>
        /// Each constructor only forwards its arguments to the base record's matching constructor,
        /// and Prestations starts empty in all of them.
        /// </summary>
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
        /// Replaces Prestations with the lines of the snapshot.
        /// </summary>
        public void LoadPrestations()
        {
            string CurrentSection = "Prestation";
            // Clearing first makes a repeated call replace the lines instead of appending a second
            // copy of them.
            this.Prestations.Clear();

            IniFile _iniFile = new IniFile();
            // The bytes are decoded afresh on every call, so any edits made to Prestations since
            // the last load are discarded.
            _iniFile.LoadFromString(GynDataUtil.BytesToString(this.fse_empreinte),
                                         encode: false);

            // The number of '+'-separated parts in Quantite sets the line count: Quantite "1+2"
            // gives 2 lines. Every other key must have at least that many parts, or indexing part
            // i throws IndexOutOfRangeException.
            int iCount = _iniFile.GetKeyValue(CurrentSection, "Quantite").Split('+').Length;
            for (int i = 0; i < iCount; i++)
            {
                PrestationItem newPrestation = new PrestationItem();
                // Part i of each key belongs to line i: Code "C+V" gives C to the first line and V
                // to the second. Numeric parts go through LibString.ToDecimal.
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

        /// <summary>
        /// The snapshot's text with its Prestation section written from Prestations, each key
        /// holding the lines' values joined by '+' in line order; other sections and keys stay.
        /// </summary>
        public string SaveToString()
        {
            string CurrentSection = "Prestation";

            IniFile _iniFile = new IniFile();
            // Starting from the current snapshot keeps every section and key that is not written
            // below.
            _iniFile.LoadFromString(GynDataUtil.BytesToString(this.fse_empreinte),
                                         encode: false);

            // With no lines, each key is set to an empty string.
            _iniFile.SetKeyValue(CurrentSection, "Quantite", JoinPrestations(p => p.Quantite));
            _iniFile.SetKeyValue(CurrentSection, "Code", JoinPrestations(p => p.Code));
            _iniFile.SetKeyValue(CurrentSection, "Coefficient", JoinPrestations(p => p.Coefficient));
            _iniFile.SetKeyValue(CurrentSection, "Montant_honoraires", JoinPrestations(p => p.Montant_honoraires));
            _iniFile.SetKeyValue(CurrentSection, "Qualificatif_depense", JoinPrestations(p => p.Qualificatif_depense));
            _iniFile.SetKeyValue(CurrentSection, "Code_CCAM", JoinPrestations(p => p.Code_CCAM));
            _iniFile.SetKeyValue(CurrentSection, "Modificateurs_CCAM", JoinPrestations(p => p.Modificateurs_CCAM));
            _iniFile.SetKeyValue(CurrentSection, "Code_suppl_CCAM", JoinPrestations(p => p.Code_suppl_CCAM));
            _iniFile.SetKeyValue(CurrentSection, "Code_affine", JoinPrestations(p => p.Code_affine));

            // The text is only returned, and fse_empreinte keeps its old bytes.
            return _iniFile.SaveToString();
        }

        /// <summary>
        /// Decimals are written with a dot, which LibString.ToDecimal reads back exactly.
        /// </summary>
        private string JoinPrestations(Func<PrestationItem, object> value)
        {
            // InvariantCulture writes 2.5m as "2.5" whatever the user's culture. A null string
            // field becomes an empty part, so the part count still matches the line count. For
            // example, quantities 1 and 2.5 give "1+2.5".
            return string.Join("+", this.Prestations.Select(p => Convert.ToString(value(p), CultureInfo.InvariantCulture)));
        }

        public override string ToString()
        {
            // Replaces the base's type-name result with libelle_actes, so anything displaying this
            // object through ToString shows that label. A null label returns null.
            return this.libelle_actes;
        }
    }
}
