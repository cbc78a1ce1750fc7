/*
 * Database tests of the GynData record mapping on both servers. A generic round trip saves, loads,
 * updates and deletes several record types, comparing them through ToXML. Further tests check that
 * alloToDeleteFromDB blocks removing a GLB_GROUPE still used by a GLB_MEDECIN, and that a record
 * marked Added is inserted after the provider name is changed. T_TYPES, declared here, checks
 * short, float and char properties and a GynField null value.
 */
using System;
using MiraRia;
using RallaLin;
using RallaLin.database;
using Xunit;

namespace RallaLin.Tests
{
    public class RecordTests
    {
        /// <summary>
        /// Saves a new record, loads it back by the key the server gave, updates it with change
        /// and deletes it; ToXML holds every mapped value.
        /// </summary>
        static void SaveLoadUpdateDelete<T>(Connexion cnx, T record, Action<T> change) where T : GynData, new()
        {
            // Records built by object initializers have no connection, so one is attached before
            // saving.
            record.cnx = cnx;
            Assert.True(record.saveToDB(null), record.lastError);
            // A nonzero pkid shows that the save put the server's new key on the record; every
            // load below uses it.
            Assert.NotEqual(0, record.pkid);

            var loaded = new T { cnx = cnx };
            Assert.True(loaded.loadFromDB(null, record.pkid));
            // Comparing ToXML compares every mapped value at once.
            Assert.Equal(record.ToXML(), loaded.ToXML());

            change(loaded);
            Assert.True(loaded.saveToDB(null), loaded.lastError);
            var updated = new T { cnx = cnx };
            Assert.True(updated.loadFromDB(null, record.pkid));
            Assert.Equal(loaded.ToXML(), updated.ToXML());

            Assert.True(updated.deleteFromDB(null));
            // Once the row is deleted, loading its key is expected to fail.
            Assert.False(new T { cnx = cnx }.loadFromDB(null, record.pkid));
        }

        [Theory]
        [InlineData("mysql")]
        [InlineData("firebird")]
        public void Records_are_saved_loaded_updated_and_deleted(string server)
        {
            var cnx = Db.Open(server);
            SaveLoadUpdateDelete(cnx, new ACL_MEDECIN { code_medecin = 3, code_medauth = 4, code_groupe = 5 }, a => a.code_medauth = 6);
            SaveLoadUpdateDelete(cnx, new FSE_EXECUTANT { nom = "Durand", prenom = "Hélène", numero = "123456789", cle = "7", zone_tarifaire = "24" },
                                 e => e.specialite = "79");
            SaveLoadUpdateDelete(cnx, new GLB_GROUPE { lib_groupe = "Gynécologie", est_medecin = 1, ordre = 2 }, g => g.inactif = 1);
            // The snapshot goes through StringToBytes, one byte a character, so the "é" survives
            // storage in bytes. Each key holds one value for each prestation, joined by '+': "é+"
            // gives "é" to the first and an empty string to the second.
            SaveLoadUpdateDelete(cnx, new FSE_FACTURE_TYPEex {
                code_patient = 11, libelle = "Consultation", libelle_actes = "C + K", fse_montant = 37.55m,
                date_acte = new DateTime(2026, 3, 4, 10, 20, 30),
                fse_empreinte = GynDataUtil.StringToBytes("[Prestation]\r\nQuantite=1+2\r\nCode=C+K\r\nCoefficient=1+1\r\nMontant_honoraires=25+12.5\r\n" +
                                                          "Qualificatif_depense=+\r\nCode_CCAM=+\r\nModificateurs_CCAM=+\r\nCode_suppl_CCAM=+\r\nCode_affine=é+\r\n")
            }, f => {
                // The change step also checks that the loaded bytes still parse into the two
                // amounts before the total is altered.
                f.LoadPrestations();
                Assert.Equal(new[] { 25m, 12.5m }, f.Prestations.ConvertAll(p => p.Montant_honoraires));
                Assert.Equal("é", f.Prestations[0].Code_affine);
                f.fse_montant = 40.25m;
            });
            cnx.Close();
        }

        [Fact]
        public void GLB_GROUPE_is_deleted_only_once_no_GLB_MEDECIN_has_it()
        {
            var cnx = Db.Open("mysql");
            var groupe = new GLB_GROUPE(cnx) { lib_groupe = "Sages-femmes" };
            Assert.True(groupe.saveToDB(null));
            cnx.ExecuteNonQuery("insert into GLB_MEDECIN (code_medecin, code_groupe) values (9401, " + groupe.code_groupe + ")", null);
            // While a GLB_MEDECIN row points at the group, deletion must be refused; once that row
            // is gone it is allowed.
            Assert.False(groupe.alloToDeleteFromDB(null));

            cnx.ExecuteNonQuery("delete from GLB_MEDECIN where code_medecin = 9401", null);
            Assert.True(groupe.alloToDeleteFromDB(null));
            groupe.deleteFromDB(null);
        }

        [Fact]
        public void A_new_record_is_inserted_under_another_provider()
        {
            var cnx = Db.Open("mysql");
            // The provider name is changed after opening. With recordState Added and code_groupe
            // given, saveToDB must insert, and the row must be found afterwards.
            cnx.DatabaseProvider = "MySqlConnector";
            var groupe = new GLB_GROUPE(cnx) { code_groupe = 9501, lib_groupe = "Autre", recordState = RecordState.Added };
            Assert.True(groupe.saveToDB(null));
            Assert.Equal(1, cnx.LookUpNumeric(null, "select count(*) from GLB_GROUPE where code_groupe = 9501"));
            cnx.ExecuteNonQuery("delete from GLB_GROUPE where code_groupe = 9501", null);
        }

        /// <summary>
        /// The table is mapped to T_TYPES with key id and a key made by the database. On Firebird
        /// that key comes from the generator GT_TYPES, which the test recreates.
        /// </summary>
        [GynTable("T_TYPES", "id", true)]
        public class T_TYPES : GynData
        {
            public int id { get; set; }
            public string nom { get; set; }
            public short nombre { get; set; }
            public float taux { get; set; }
            public char sexe { get; set; }
            /// <summary>
            /// A code_lien of 0 is written as SQL null, and the null reads back as 0; the last two
            /// assertions check both.
            /// </summary>
            [GynField(0)]
            public int code_lien { get; set; }
        }

        [Theory]
        [InlineData("mysql", "drop table if exists T_TYPES; create table T_TYPES (id int not null auto_increment primary key, nom varchar(50), nombre smallint, taux float, sexe char(1), code_lien int)")]
        [InlineData("firebird", "recreate table T_TYPES (id integer not null primary key, nom varchar(50), nombre smallint, taux float, sexe char(1), code_lien integer)")]
        public void Short_float_and_char_properties_are_saved_and_loaded(string server, string create)
        {
            var cnx = Db.Open(server);
            cnx.ExecuteNonQuery(create, null);
            // Firebird has no auto-increment column, so the generator named "G" + table name must
            // exist before saving.
            if (server == "firebird") {
                cnx.ExecuteNonQuery("recreate sequence GT_TYPES", null);
            }
            var record = new T_TYPES { cnx = cnx, nom = "mesure", nombre = -12, taux = 2.5f, sexe = 'F' };
            Assert.True(record.saveToDB(null));

            var loaded = new T_TYPES { cnx = cnx };
            Assert.True(loaded.loadFromDB(null, record.id));
            // 2.5f is exact in binary, so float equality holds. Both arrays box the same types, so
            // Equals compares plain values.
            Assert.Equal(new object[] { "mesure", (short)-12, 2.5f, 'F', 0 }, new object[] { loaded.nom, loaded.nombre, loaded.taux, loaded.sexe, loaded.code_lien });
            // The table is recreated on each run, so exactly one row, this one, has a null
            // code_lien.
            Assert.Equal(1, cnx.LookUpNumeric(null, "select count(*) from T_TYPES where code_lien is null"));
        }
    }
}
