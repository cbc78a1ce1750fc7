/*
 * Checks the arguments, opens a MySQL Connexion from the "mysql" connection string in the
 * configuration, and round-trips two records on it. The first is a GLB_GROUPE labelled with the
 * first argument. The second is an FSE_FACTURE_TYPEex whose fse_empreinte holds the raw bytes of
 * the snapshot file. Each record is saved, then loaded into a fresh instance by the key the saved
 * one now carries, and printed. The process returns 0 on success, 1 when the connection fails and
 * 2 on bad arguments.
 */
using System;
using System.Configuration;
using System.IO;
using MiraRia;
using RallaLin.database;

namespace Example
{
    /// <summary>
    /// Example.exe &lt;group label&gt; &lt;snapshot file&gt;: saves a group and an invoice type on MySQL,
    /// loads them back by their new keys and prints them.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The snapshot file is checked before the database is touched, so a usage error exits
            // with 2 without opening a connection.
            if (args.Length < 2 || !File.Exists(args[1])) {
                Console.Error.WriteLine("usage: Example.exe <group label> <snapshot file>");
                return 2;
            }

            var cnx = new Connexion {
                DatabaseProvider = Connexion.mysql,
                connectionString = ConfigurationManager.ConnectionStrings["mysql"].ConnectionString
            };
            // Open signals failure by returning false and leaving the message in lastError, which
            // is printed here.
            if (!cnx.Open()) {
                Console.Error.WriteLine(cnx.lastError);
                return 1;
            }

            var groupe = new GLB_GROUPE(cnx) { lib_groupe = args[0] };
            groupe.saveToDB(null);
            var groupeLu = new GLB_GROUPE(cnx);
            // A new instance reads the row back by the key that saveToDB left in code_groupe, so
            // the output shows what the database holds.
            groupeLu.loadFromDB(null, groupe.code_groupe);
            Console.WriteLine("GLB_GROUPE {0}: {1}", groupeLu.code_groupe, groupeLu);
            Console.WriteLine(groupeLu.ToXML());

            var facture = new FSE_FACTURE_TYPEex(cnx) {
                libelle_actes = Path.GetFileName(args[1]),
                fse_empreinte = File.ReadAllBytes(args[1])
            };
            facture.saveToDB(null);
            var factureLue = new FSE_FACTURE_TYPEex(cnx);
            factureLue.loadFromDB(null, facture.id);
            // Prestations is filled from the fse_empreinte bytes just loaded, so this call must
            // come before the loop below reads it.
            factureLue.LoadPrestations();
            Console.WriteLine("FSE_FACTURE_TYPE {0}: {1}", factureLue.id, factureLue);
            foreach (var prestation in factureLue.Prestations) {
                Console.WriteLine("{0} {1} {2} {3} {4}", prestation.Quantite, prestation.Code, prestation.Coefficient,
                                  prestation.Montant_honoraires, prestation.Code_CCAM);
            }

            cnx.Close();
            return 0;
        }
    }
}
