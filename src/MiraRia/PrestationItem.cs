/*
 * Holds one line's values from the Prestation section that FSE_FACTURE_TYPEex reads and writes;
 * Quantite, Coefficient and Montant_honoraires are decimals and the rest are strings.
 */
using RallaLin.database;
using RallaLin.library;

using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MiraRia
{
    public class PrestationItem
    {
        public decimal Quantite { get; set; }
        public string Code { get; set; }
        public Decimal Coefficient { get; set; }
        public Decimal Montant_honoraires { get; set; }
        public string Qualificatif_depense { get; set; }
        public string Code_CCAM { get; set; }
        public string Modificateurs_CCAM { get; set; }
        public string Code_suppl_CCAM { get; set; }
        public string Code_affine { get; set; }
    }
}
