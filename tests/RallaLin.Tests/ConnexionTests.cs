/*
 * Integration tests of Connexion against the MySQL and Firebird servers named in App.config, with
 * most theories run once on each server. They cover transactions, the query and look-up helpers,
 * and DataTable and DataSet record sets written back through their adapters. They also cover the
 * SQL text helpers for strings, LIKE and dates, schema look-ups, a Firebird BLOB conversion and
 * key allocation by AddNew. Each test works on its own range of keys (9001, 9101, 9201 and so on)
 * and deletes its rows at the end, because the tests share the servers' tables.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using RallaLin.database;
using Xunit;

namespace RallaLin.Tests
{
    public class ConnexionTests
    {
        [Theory]
        [InlineData("mysql")]
        [InlineData("firebird")]
        public void Open_transactions_and_a_wrong_password(string server)
        {
            var cnx = Db.Open(server);
            // These inserts give code_groupe explicitly, so SetIdentityInsert is switched on for
            // GLB_GROUPE around them and switched off afterwards.
            cnx.SetIdentityInsert("GLB_GROUPE", true);
            var transac = cnx.BeginTransaction();
            cnx.ExecuteNonQuery("insert into GLB_GROUPE (code_groupe, lib_groupe) values (9001, 'annulé')", transac);
            transac.Rollback();
            transac = cnx.BeginTransaction();
            cnx.ExecuteNonQuery("insert into GLB_GROUPE (code_groupe, lib_groupe) values (9002, 'validé')", transac);
            transac.Commit();
            cnx.SetIdentityInsert("GLB_GROUPE", false);

            // The rolled-back 9001 must be absent and the committed 9002 present. This form of
            // LookUpNumeric takes a whole select with null as its first argument; another form
            // further down takes column, table and condition.
            Assert.Equal(0, cnx.LookUpNumeric(null, "select count(*) from GLB_GROUPE where code_groupe = 9001"));
            Assert.Equal(1, cnx.LookUpNumeric(null, "select count(*) from GLB_GROUPE where code_groupe = 9002"));
            cnx.ExecuteNonQuery("delete from GLB_GROUPE where code_groupe = 9002", null);
            Assert.True(cnx.Close());

            // Create builds the connection without opening it. Only the Password entry is replaced
            // through DbConnectionStringBuilder, so the rest of the configured string stays valid.
            // Open must then return false and fill lastError.
            var wrong = Db.Create(server);
            var builder = new DbConnectionStringBuilder { ConnectionString = wrong.connectionString };
            builder["Password"] = "faux";
            wrong.connectionString = builder.ConnectionString;
            Assert.False(wrong.Open());
            Assert.NotEmpty(wrong.lastError);
        }

        [Fact]
        public void Sql_runs_and_returns_the_rows_values()
        {
            var cnx = Db.Open("mysql");
            var transac = cnx.BeginTransaction();
            // The multi-row VALUES insert is MySQL syntax, which is why this test runs on MySQL
            // only. ExecuteNonQuery is expected to return the affected row count, here 2.
            Assert.Equal(2, cnx.ExecuteNonQuery("insert into GLB_GROUPE (code_groupe, lib_groupe, ordre) values (9101, 'Alpha', 7), (9102, 'Beta', 8)", transac));

            // Readers run inside the same uncommitted transaction see the new rows. The query is
            // given once as SQL text and once as a command built by CreateCommand.
            using (var reader = cnx.ExecuteQuery("select lib_groupe from GLB_GROUPE where code_groupe = 9101", transac)) {
                Assert.True(reader.Read());
                Assert.Equal("Alpha", reader.GetString(0));
            }
            using (var reader = cnx.ExecuteQuery(cnx.CreateCommand("select lib_groupe from GLB_GROUPE where code_groupe = 9102"), transac)) {
                Assert.True(reader.Read());
                Assert.Equal("Beta", reader.GetString(0));
            }
            transac.Commit();
            // After the commit, a call made without a transaction sees the value. Convert.ToInt32
            // accepts whichever integer type the provider returns.
            Assert.Equal(8, Convert.ToInt32(cnx.ExecuteScalar(cnx.CreateCommand("select ordre from GLB_GROUPE where code_groupe = 9102"))));
            DbDataReader dataReader;
            // OpenDataReader reports success as its result and hands out the reader through out,
            // which the test closes itself.
            Assert.True(cnx.OpenDataReader("select ordre from GLB_GROUPE where code_groupe = 9101", out dataReader));
            Assert.True(dataReader.Read());
            Assert.Equal(7, dataReader.GetInt32(0));
            dataReader.Close();
            Assert.Equal(7, cnx.LookUpNumeric("ordre", "GLB_GROUPE", "code_groupe = 9101", null));
            Assert.Equal(8, cnx.LookUpNumeric(null, "select ordre from GLB_GROUPE where code_groupe = 9102"));
            Assert.Equal("Beta", cnx.LookUpString("select lib_groupe from GLB_GROUPE where code_groupe = 9102", "GLB_GROUPE", null));

            // Find calls the delegate once per row, here the GLB_GROUPE constructor that reads a
            // row, and the results keep the query's order.
            var groupes = cnx.Find(cnx.CreateCommand("select * from GLB_GROUPE where code_groupe > 9100 order by code_groupe"), r => new GLB_GROUPE(cnx, r));
            Assert.Equal(new[] { "Alpha", "Beta" }, groupes.Select(g => g.lib_groupe));
            Assert.Equal(new[] { 7, 8 }, groupes.Select(g => g.ordre));
            cnx.ExecuteNonQuery("delete from GLB_GROUPE where code_groupe > 9100", null);
        }

        /// <summary>
        /// Only the key and the label are set; the other columns keep the DataTable's defaults.
        /// </summary>
        static void AddGroupe(DataTable table, int code, string libelle)
        {
            var row = table.NewRow();
            row["code_groupe"] = code;
            row["lib_groupe"] = libelle;
            table.Rows.Add(row);
        }

        [Theory]
        [InlineData("mysql")]
        [InlineData("firebird")]
        public void Record_sets_write_changed_and_new_rows_back(string server)
        {
            var cnx = Db.Open(server);
            cnx.ExecuteNonQuery("insert into GLB_GROUPE (code_groupe, lib_groupe) values (9201, 'avant')", null);
            const string query = "select * from GLB_GROUPE where code_groupe > 9200 order by code_groupe";
            DbDataAdapter adapter;

            var table = new DataTable();
            Assert.True(cnx.OpenRecordSet(table, query, out adapter), cnx.lastError);
            table.Rows[0]["lib_groupe"] = "table";
            AddGroupe(table, 9202, "nouvelle table");
            // The adapter handed out by OpenRecordSet must write back both the changed row 9201
            // and the added row 9202.
            adapter.Update(table);

            var dataSet = new DataSet();
            // This record set reads the rows written just above, so Rows[0] is again 9201; its
            // label is overwritten and 9203 is added.
            Assert.True(cnx.OpenRecordSet(dataSet, null, "GLB_GROUPE", query, out adapter), cnx.lastError);
            dataSet.Tables["GLB_GROUPE"].Rows[0]["lib_groupe"] = "dataset";
            AddGroupe(dataSet.Tables["GLB_GROUPE"], 9203, "nouveau dataset");
            adapter.Update(dataSet, "GLB_GROUPE");

            var prepared = new DataSet();
            // PrepareRecordSet returns the adapter without filling, so Fill is called explicitly
            // before editing.
            Assert.True(cnx.PrepareRecordSet(prepared, null, "GLB_GROUPE", query, out adapter));
            adapter.Fill(prepared, "GLB_GROUPE");
            prepared.Tables["GLB_GROUPE"].Rows[0]["lib_groupe"] = "préparé";
            AddGroupe(prepared.Tables["GLB_GROUPE"], 9204, "nouveau préparé");
            adapter.Update(prepared, "GLB_GROUPE");

            var groupes = cnx.Find(cnx.CreateCommand(query), r => new GLB_GROUPE(cnx, r));
            // 9201 carries the label written last, "préparé", followed by the three added rows in
            // key order.
            Assert.Equal(new[] { "préparé", "nouvelle table", "nouveau dataset", "nouveau préparé" }, groupes.Select(g => g.lib_groupe));
            cnx.ExecuteNonQuery("delete from GLB_GROUPE where code_groupe > 9200", null);
        }

        [Theory]
        [InlineData("mysql")]
        [InlineData("firebird")]
        public void Sql_text_helpers_find_exactly_their_rows(string server)
        {
            var cnx = Db.Open(server);
            // The label holds an apostrophe and a backslash, so SqlString must quote it for the
            // insert to succeed and for the equality look-up to find exactly this row.
            const string libelle = @"L'été \ sud";
            cnx.ExecuteNonQuery("insert into GLB_GROUPE (code_groupe, lib_groupe) values (9301, " + cnx.SqlString(libelle) + ")", null);
            cnx.ExecuteNonQuery("insert into GLB_GROUPE (code_groupe, lib_groupe) values (9302, 'l''étang')", null);
            cnx.ExecuteNonQuery("insert into GLB_GROUPE (code_groupe, lib_groupe) values (9303, 'Lété')", null);
            var acte = new DateTime(2026, 3, 4, 10, 20, 30);
            cnx.ExecuteNonQuery("insert into FSE_FACTURE_TYPE (id, date_acte) values (9301, " + cnx.SqlDateTime(acte) + ")", null);
            cnx.ExecuteNonQuery("insert into FSE_FACTURE_TYPE (id, date_acte) values (9302, " + cnx.SqlDateTime(acte.AddDays(1)) + ")", null);

            Assert.Equal(9301, cnx.LookUpNumeric(null, "select code_groupe from GLB_GROUPE where lib_groupe = " + cnx.SqlString(libelle)));
            // "L'ÉT" is expected to match 9301 and 9302, which differ in case from the pattern,
            // but not 9303, which has no apostrophe.
            Assert.Equal(2, cnx.LookUpNumeric(null, "select count(*) from GLB_GROUPE where code_groupe > 9300 and " + cnx.SqlLike("lib_groupe", "L'ÉT")));
            // The single-character wildcard makes "L?té" match only "Lété" (9303); 9301 and 9302
            // have more characters after "té".
            Assert.Equal(1, cnx.LookUpNumeric(null, "select count(*) from GLB_GROUPE where code_groupe > 9300 and lib_groupe like 'L" + cnx.JockerSingle + "té'"));
            // acte.AddDays(1) keeps the time 10:20:30. A >= test against SqlDate of that day keeps
            // 9302 and leaves out 9301, which is a day earlier.
            Assert.Equal(9301, cnx.LookUpNumeric(null, "select id from FSE_FACTURE_TYPE where date_acte = " + cnx.SqlDateTime(acte)));
            Assert.Equal(9302, cnx.LookUpNumeric(null, "select id from FSE_FACTURE_TYPE where id > 9300 and date_acte >= " + cnx.SqlDate(acte.AddDays(1))));

            cnx.ExecuteNonQuery("delete from GLB_GROUPE where code_groupe > 9300", null);
            cnx.ExecuteNonQuery("delete from FSE_FACTURE_TYPE where id > 9300", null);
        }

        [Theory]
        [InlineData("mysql")]
        [InlineData("firebird")]
        public void Schema_look_ups(string server)
        {
            var cnx = Db.Open(server);
            Assert.True(cnx.tableExists("GLB_GROUPE", null));
            Assert.False(cnx.tableExists("GLB_ABSENTE", null));
            // Column names are given in upper case and must be found on both servers.
            Assert.True(cnx.fieldExists("GLB_GROUPE", "LIB_GROUPE", null));
            Assert.False(cnx.fieldExists("GLB_GROUPE", "ABSENT", null));
            Assert.True(cnx.indexExists("GLB_MEDECIN", "IDX_GLB_MEDECIN_GROUPE", null));
            Assert.False(cnx.indexExists("GLB_MEDECIN", "IDX_ABSENT", null));
            Assert.Contains("FSE_FACTURE_TYPE", cnx.tables());
            Assert.DoesNotContain("GLB_ABSENTE", cnx.tables());
        }

        [Fact]
        public void Firebird_BLOB_column_becomes_text_with_its_data()
        {
            var cnx = Db.Open("firebird");
            // recreate drops and creates the table, so each run starts empty. Sub-type 0 is
            // binary, which is why ExecuteScalar first returns byte[].
            cnx.ExecuteNonQuery("recreate table T_BLOB (id integer not null primary key, note blob sub_type 0)", null);
            cnx.ExecuteNonQuery("insert into T_BLOB (id, note) values (1, 'Compte rendu')", null);
            using (var select = cnx.CreateCommand("select note from T_BLOB")) {
                Assert.IsType<byte[]>(cnx.ExecuteScalar(select));
            }

            // After the change, the same column must read back as a string with its data kept.
            cnx.changeBLOBSubTypeToText("T_BLOB", "NOTE");

            using (var select = cnx.CreateCommand("select note from T_BLOB")) {
                Assert.Equal("Compte rendu", cnx.ExecuteScalar(select));
            }
        }

        [Fact]
        public void AddNew_on_Firebird_draws_the_generator()
        {
            var cnx = Db.Open("firebird");
            // On Firebird the key comes from the generator "G" + table name, so two calls give key
            // and key + 1. gen_id(..., 0) reads the generator's value without moving it, so that
            // value equals the last key drawn.
            int key = cnx.AddNew(null, "GLB_GROUPE", null);
            Assert.Equal(key + 1, cnx.AddNew(null, "GLB_GROUPE", null));
            Assert.Equal(key + 1, cnx.LookUpNumeric(null, "select gen_id(GGLB_GROUPE, 0) from RDB$DATABASE"));
        }

        [Fact]
        public void AddNew_on_MySQL_returns_the_forced_id()
        {
            // With a fourth argument of 42, AddNew on MySQL returns that value.
            Assert.Equal(42, Db.Open("mysql").AddNew(null, "GLB_GROUPE", null, 42));
        }
    }
}
