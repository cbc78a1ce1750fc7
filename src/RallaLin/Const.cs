/*
 * Declares Chemins, a struct of twelve public string fields with no logic, and RecordState, an
 * enum of four values from Unchanged to Modified, numbered 0 to 3 by default.
 */
using System.Net.Mail;
using System.Windows.Forms;

namespace RallaLin
{
    public struct Chemins
    {
        public string ServerDir;
        public string Modele;
        public string Courrier;
        public string Piece;
        public string hPrim;
        public string Ged;
        public string ModGed;
        public string Param;
        public string Gups;
        public string Maj;
        public string Mups;
        public string ProgData;
    }
    public enum RecordState
    {
        Unchanged,
        Added,
        Deleted,
        Modified
    }
}
