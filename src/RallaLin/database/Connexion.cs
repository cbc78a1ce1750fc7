/*
 * Wraps a single ADO.NET connection obtained through a provider factory and renders values and
 * conditions in the SQL dialect of the chosen provider: Firebird, MySQL or a fallback. Callers set
 * DatabaseProvider and connectionString, then call Open, which creates gynCnx; the other methods
 * reuse it, and most reopen it when its state is not Open. Executing helpers retry a failed call,
 * up to five attempts, while the connection is not open. Most store the message in lastError and
 * return false, null or 0, but ExecuteNonQuery rethrows. Schema helpers run catalog queries and
 * compare the first text value with the requested name.
 */
using System;

using RallaLin.database;
using System.Data;

using System.Data.Common;
using System.Collections.Generic;

namespace RallaLin.database
{
    public class Connexion
    {
        /// <summary>
        /// Invariant names handed to DbProviderFactories.GetFactory and matched by every dialect
        /// switch below.
        /// </summary>
        public const string firebird = "FirebirdSql.Data.FirebirdClient";
        public const string mysql = "Devart.Data.MySql";

        //--------------------------------------
        //			PROPRIETES
        //-------------------------------------- 

        public DbConnection gynCnx;
        /// <summary>
        /// Open copies this onto each new connection object it creates, so a change applies from
        /// the next Open.
        /// </summary>
        public string connectionString;
        /// <summary>
        /// Resolved again from DatabaseProvider on each access; a provider name that is not
        /// registered makes GetFactory throw, and the exception passes through unchanged.
        /// </summary>
        public DbProviderFactory Factory
        {
            get
            {
                try
                {
                    return DbProviderFactories.GetFactory(DatabaseProvider);
                }
                catch(Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Any value other than the two constants falls into the default branches, which mostly
        /// return the input unchanged, '*', a short date, 0 or false.
        /// </summary>
        public string DatabaseProvider;

        /// <summary>
        /// Set by caught failures and never cleared, so it is meaningful only right after a call
        /// reports failure.
        /// </summary>
        public string lastError = String.Empty;

        public Connexion()
        {

        }


        /// <summary>
        /// Any-length wildcard for LIKE: '%' on both SQL providers, '*' for the fallback.
        /// </summary>
        public string JokerMany
        {
            get
            {
                switch (DatabaseProvider)
                {
                    case Connexion.firebird:
                        return "%";
                    case Connexion.mysql:
                        return "%";
                    default:
                        return "*";
                }
            }
        }
        /// <summary>
        /// Single-character counterpart: '_' on both SQL providers, '*' for the fallback.
        /// </summary>
        public string JockerSingle
        {
            get
            {
                switch (DatabaseProvider)
                {
                    case Connexion.firebird:
                        return "_";
                    case Connexion.mysql:
                        return "_";
                    default:
                        return "*";
                }
            }
        }

        /// <summary>
        /// Firebird doubles each quote, so O'Neil gives 'O''Neil'. MySQL first doubles backslashes,
        /// then puts a backslash before each quote, giving 'O\'Neil'. The backslash pass must run
        /// first, or the backslash added before a quote would be doubled again. The fallback
        /// returns the text unquoted, and a null value throws in either SQL branch.
        /// </summary>
        public string SqlString(string value)
        {
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    return "'" + value.Replace("'", "''") + "'";
                case Connexion.mysql:
                    return "'" + value.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
                default:
                    return value;
            }
        }
        /// <summary>
        /// Returns a prefix condition by appending '%', so value DUP matches DUPONT; a '%' or '_'
        /// inside value still acts as a wildcard. Firebird upper-cases both sides under the FR_FR
        /// collation, so case is ignored. MySQL adds no UPPER and leaves case to the column's
        /// collation. The fallback returns value alone, not a condition.
        /// </summary>
        public string SqlLike(string fieldName,string value)
        {
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    return string.Format(" UPPER({0} COLLATE FR_FR) like UPPER('{1}%' COLLATE FR_FR) ",fieldName, value.Replace("'", "''"));
                case Connexion.mysql:
                    return string.Format(" {0} like '{1}%'  ", fieldName, value.Replace("\\", "\\\\").Replace("'", "''"));
                default:
                    return value;
            }
        }
        public string SqlLikeParameter(string fieldName, string value)
        {
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    return string.Format(" UPPER({0} COLLATE FR_FR) like UPPER({1} COLLATE FR_FR) ", fieldName, value);
                case Connexion.mysql:
                    return string.Format(" {0} like {1}  ", fieldName, value);
                default:
                    return value;
            }
        }
        /// <summary>
        /// Day first with dots for Firebird, year first with dashes for MySQL, both on a 24-hour
        /// clock and quoted; the fallback drops the time and the quotes and follows the current
        /// culture.
        /// </summary>
        public string SqlDateTime(DateTime value)
        {
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    return "'" + value.ToString("dd.MM.yyyy HH:mm:ss") + "'";
                case Connexion.mysql:
                    return "'" + value.ToString("yyyy-MM-dd HH:mm:ss") + "'";
                default:
                    return value.ToShortDateString();
            }
        }
        /// <summary>
        /// Same layouts as SqlDateTime, date part only.
        /// </summary>
        public string SqlDate(DateTime value)
        {
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    return "'" + value.ToString("dd.MM.yyyy") + "'";
                case Connexion.mysql:
                    return "'" + value.ToString("yyyy-MM-dd") + "'";
                default:
                    return value.ToShortDateString();
            }
        }
        /// <summary>
        /// SqlDate without the quotes, for embedding inside a literal the caller builds.
        /// </summary>
        public string SqlDateNoQuote(DateTime value)
        {
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    return value.ToString("dd.MM.yyyy");
                case Connexion.mysql:
                    return value.ToString("yyyy-MM-dd");
                default:
                    return value.ToShortDateString();
            }
        }
        public string SqlTime(DateTime value)
        {
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    return "'" + value.ToString("HH:mm:ss") + "'";
                case Connexion.mysql:
                    return "'" + value.ToString("HH:mm:ss") + "'";
                default:
                    return value.ToShortDateString();
            }
        }
        //--------------------------------------
        //			METHODES
        //--------------------------------------

        // ouverture de la base
        public bool Open()
        {
            // Every call makes a fresh connection object and stores it in gynCnx for all other
            // methods. A factory lookup failure throws here, while a failed open is reported
            // through lastError and false.
            gynCnx = Factory.CreateConnection();
            gynCnx.ConnectionString = connectionString;

            try
            {
                gynCnx.Open();
            }
            catch (Exception ex)
            {
                this.lastError = ex.Message;
                return false;
            }
            return true;
        }

        // fermeture de la base
        public bool Close()
        {
            // gynCnx is null until Open has run, so calling Close before Open throws.
            gynCnx.Close();
            return true;
        }
        //creation d'un parametre
        public DbParameter CreateParameter(string fieldName, object value)
        {
            // A fieldName of id becomes @id. DbType follows the runtime type: int and any enum map
            // to Int32, while string, decimal, DateTime and bool map to their own types; other
            // types keep the provider default. A null value throws at GetType, whereas the
            // overload with an explicit DbType accepts it.
            DbParameter nParam = this.Factory.CreateParameter();

            nParam.ParameterName = "@" + fieldName; // @id

            if (value.GetType() == typeof(Int32))
            {
                nParam.DbType = System.Data.DbType.Int32;
            }
            else if (value.GetType().BaseType == typeof(Enum))
            {
                nParam.DbType = System.Data.DbType.Int32;
            }
            else if (value.GetType() == typeof(string))
            {
                nParam.DbType = System.Data.DbType.String;
            }
            else if (value.GetType() == typeof(decimal))
            {
                nParam.DbType = System.Data.DbType.Decimal;
            }
            else if (value.GetType() == typeof(DateTime))
            {
                nParam.DbType = System.Data.DbType.DateTime;
            }
            else if (value.GetType() == typeof(bool))
            {
                nParam.DbType = System.Data.DbType.Boolean;
            }
            nParam.Value = value;
            return nParam;
        }
        /// <summary>
        /// Takes the DbType from the caller, so it also handles null or DBNull values.
        /// </summary>
        public DbParameter CreateParameter(string fieldName,object value, DbType fieldType)
        {
            DbParameter result = this.Factory.CreateParameter();

            result.ParameterName = "@" + fieldName;
            result.DbType = fieldType;
            result.Value = value;
            return result;
        }
        /// <summary>
        /// The false result of Open is not checked, so a failed open surfaces as the exception from
        /// BeginTransaction; the transaction reads uncommitted data.
        /// </summary>
        public DbTransaction BeginTransaction()
        {
            try
            {
                if (this.gynCnx.State != ConnectionState.Open) Open();
                return gynCnx.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            catch (Exception)
            {

                throw;
            }

        }

        /// <summary>
        /// Fills tableName in dataset and, unless readOnly, derives update, insert and delete
        /// commands so that dbAdapter.Update can write changes back inside transac. SetAllValues
        /// makes updates set every column, and OverwriteChanges keys the WHERE on the primary key
        /// alone, with no check of original values. The builder throws when the query has no key
        /// column; that ends as false, with the rows already loaded.
        /// </summary>
        public bool OpenRecordSet(DataSet dataset, DbTransaction transac, string tableName, String query, out DbDataAdapter dbAdapter, bool readOnly = false)
        {
            // Counts failures: the fifth failure brings retry to 5, the condition fails and the
            // method gives up.
            Int32 retry = 0;

            while (true)
            {
                // The result of Open is ignored; if it fails, Fill throws and the retry test below
                // decides what happens.
                if (this.gynCnx.State != ConnectionState.Open) Open();

                dbAdapter = Factory.CreateDataAdapter();

                dbAdapter.SelectCommand = Factory.CreateCommand();
                
                dbAdapter.SelectCommand.CommandText = query;
                dbAdapter.SelectCommand.Connection = gynCnx;
                dbAdapter.SelectCommand.Transaction = transac;
                

                try
                {

                    // The connection is already open here, so Fill leaves it open afterwards.
                    dbAdapter.Fill(dataset, tableName);

                }
                catch (Exception ex)
                {
                    retry++;
                    // Retries only when the connection has dropped; an error on an open
                    // connection, such as bad SQL, returns false at once.
                    if (retry < 5 && this.gynCnx.State != ConnectionState.Open)
                    {
                        continue;
                    }
                    this.lastError = ex.Message;
                    return false;
                }
                break;
            }
            if (readOnly==false)
            {
                DbCommandBuilder cmdBuilder = Factory.CreateCommandBuilder();

                cmdBuilder.SetAllValues = true;

                cmdBuilder.ConflictOption = ConflictOption.OverwriteChanges;

                // Backticks are MySQL's identifier quotes; the builder wraps table and column
                // names in them.
                cmdBuilder.QuotePrefix = "`";
                cmdBuilder.QuoteSuffix = "`";
                cmdBuilder.DataAdapter = dbAdapter;

                // Drops cached commands so the builder reads the schema of the current
                // SelectCommand.
                cmdBuilder.RefreshSchema();
                try
                {

                    dbAdapter.UpdateCommand = cmdBuilder.GetUpdateCommand();
                    // Binds each generated command to transac so that Update runs in the same
                    // transaction as the Fill.
                    dbAdapter.UpdateCommand.Transaction = transac;
                    
                    dbAdapter.InsertCommand = cmdBuilder.GetInsertCommand();
                    dbAdapter.InsertCommand.Transaction = transac;
                    
                    dbAdapter.DeleteCommand = cmdBuilder.GetDeleteCommand();
                    dbAdapter.DeleteCommand.Transaction = transac;
                }
                catch (Exception ex)
                {
                    this.lastError = ex.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same flow as the DataSet overload, but it fills a DataTable; here only the select
        /// command gets transac, and the generated commands get no transaction.
        /// </summary>
        public bool OpenRecordSet(DataTable dataTable, String query, out DbDataAdapter dbAdapter, Boolean readOnly = false, DbTransaction transac = null)
        {


            Int32 retry = 0;

            while (true)
            {
                // Calls gynCnx.Open directly rather than Open, so gynCnx must already exist, and
                // an open failure throws out of the method instead of setting lastError.
                if (this.gynCnx.State != ConnectionState.Open) gynCnx.Open();

                dbAdapter = Factory.CreateDataAdapter();
                
                dbAdapter.SelectCommand = Factory.CreateCommand();
                
                dbAdapter.SelectCommand.Transaction = transac;

                dbAdapter.SelectCommand.CommandText = query;
                dbAdapter.SelectCommand.Connection = gynCnx;

                

                try
                {

                    dbAdapter.Fill(dataTable);

                }
                catch (Exception ex)
                {
                    retry++;
                    if (retry < 5 && this.gynCnx.State != ConnectionState.Open)
                    {
                        continue;
                    }

                    this.lastError = ex.Message;
                    return false;
                }
                break;
            }
            if (readOnly==false)
            {
                var cmdBuilder = Factory.CreateCommandBuilder();

                cmdBuilder.QuotePrefix = "`";
                cmdBuilder.QuoteSuffix = "`";
                cmdBuilder.DataAdapter = dbAdapter;

                cmdBuilder.RefreshSchema();
                cmdBuilder.SetAllValues = true;

                cmdBuilder.ConflictOption = ConflictOption.OverwriteChanges;

                try
                {

                    dbAdapter.UpdateCommand = cmdBuilder.GetUpdateCommand();
                    
                    dbAdapter.InsertCommand = cmdBuilder.GetInsertCommand();
                    
                    dbAdapter.DeleteCommand = cmdBuilder.GetDeleteCommand();
                }
                catch (Exception ex)
                {
                    this.lastError = ex.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the reader through dbReader, open and owned by the caller, who must dispose it;
        /// after a final failure dbReader is null. The connection is reopened directly, as in the
        /// DataTable overload.
        /// </summary>
        public bool OpenDataReader(String query,out DbDataReader dbReader,DbTransaction transac=null)
        {


            Int32 retry = 0;
            while (true)
            {
                if (gynCnx.State != ConnectionState.Open) gynCnx.Open();
                var dbCommand = Factory.CreateCommand();

                dbCommand.Connection = gynCnx;
                dbCommand.CommandText = query;
                if (transac!=null) dbCommand.Transaction = transac;
                try
                {

                    dbReader = dbCommand.ExecuteReader();

                }
                catch (Exception ex)
                {
                    retry++;
                    if (retry < 5 && this.gynCnx.State != ConnectionState.Open)
                    {
                        continue;
                    }
                    this.lastError = ex.Message;
                    dbReader = null;
                    return false;
                }
                break;
            }

            return true;
        }


        /// <summary>
        /// Builds the adapter and, unless readOnly, its write commands, but does not fill anything;
        /// the caller fills it later. AddWithKey makes that Fill also load primary-key and column
        /// schema, so rows can be found by key. No retry loop is used here.
        /// </summary>
        public bool PrepareRecordSet(DataSet dataset, DbTransaction transac, string tableName, String query, out DbDataAdapter dbAdapter, bool readOnly = false)
        {
            if (this.gynCnx.State != ConnectionState.Open) Open();

            dbAdapter = Factory.CreateDataAdapter();

            
            dbAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            dbAdapter.SelectCommand = Factory.CreateCommand();

            
            dbAdapter.SelectCommand.CommandText = query;
            dbAdapter.SelectCommand.Transaction = transac;
            dbAdapter.SelectCommand.Connection = gynCnx;

            

            if (readOnly==false)
            {
                var cmdBuilder = Factory.CreateCommandBuilder();

                cmdBuilder.QuotePrefix = "`";
                cmdBuilder.QuoteSuffix = "`";
                cmdBuilder.DataAdapter = dbAdapter;

                cmdBuilder.RefreshSchema();
                try
                {

                    dbAdapter.UpdateCommand = cmdBuilder.GetUpdateCommand();
                    dbAdapter.UpdateCommand.Transaction = transac;
                    
                    dbAdapter.InsertCommand = cmdBuilder.GetInsertCommand();
                    dbAdapter.InsertCommand.Transaction = transac;
                    
                    dbAdapter.DeleteCommand = cmdBuilder.GetDeleteCommand();
                    dbAdapter.DeleteCommand.Transaction = transac;
                }
                catch (Exception ex)
                {
                    this.lastError = ex.Message;
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Runs SELECT psSelect as id FROM psFrom WHERE psWhere. For example, psSelect max(num),
        /// psFrom FACTURE and psWhere 1=1 give SELECT max(num) as id FROM FACTURE WHERE 1=1. The id
        /// column is declared int before Fill, which loads into it. A failed query returns 0 with
        /// lastError set, and so do no row and a NULL value, so a zero result cannot be told apart
        /// from these cases. gynCnx is used as it stands, without reopening.
        /// </summary>
        public int LookUpNumeric(string psSelect, string psFrom, string psWhere, DbTransaction pTransaction)
        {
            var vDataAdapter = this.Factory.CreateDataAdapter();

            vDataAdapter.SelectCommand = Factory.CreateCommand();
            
            vDataAdapter.SelectCommand.Connection = this.gynCnx;
            vDataAdapter.SelectCommand.Transaction = pTransaction;

            vDataAdapter.SelectCommand.CommandText = "SELECT " + psSelect + " as id FROM " + psFrom + " WHERE " + psWhere;

            DataSet nDataSet = new DataSet();

            DataTable nDataTable = nDataSet.Tables.Add(psFrom);
            nDataTable.Columns.Add("id", typeof(int));
            try
            {
                vDataAdapter.Fill(nDataSet, psFrom);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                this.lastError = e.Message;
                return 0;
            }

            if (nDataSet.Tables[psFrom].Rows.Count == 0) return 0;
            // A NULL value, such as max over no rows returns, is DBNull, whose text is empty.
            if (nDataSet.Tables[psFrom].Rows[0].ItemArray[0].ToString() == "") return 0;
            // int.Parse throws on text that is not an integer, and that exception is not caught
            // here.
            return int.Parse(nDataSet.Tables[psFrom].Rows[0].ItemArray[0].ToString());

        }


        /// <summary>
        /// Reads column 0 of the first row through TryParse, so no row, NULL, a decimal such as 3.5
        /// or a value beyond int range all give 0. Retries like the other executors; a final
        /// failure returns 0 and sets lastError.
        /// </summary>
        public int LookUpNumeric( DbTransaction transac, string sql)
        {
            Int32 retry = 0;
            Int32 result = 0;
            while (true)
            {
                if (gynCnx.State != ConnectionState.Open) Open();

                DbCommand vDataCommand = Factory.CreateCommand();
            
                vDataCommand.CommandText = sql;
                vDataCommand.Transaction = transac;
                vDataCommand.Connection = this.gynCnx;

                try
                {
                    using (DbDataReader vDataReader = vDataCommand.ExecuteReader())
                    {
                        if (vDataReader.Read())
                        {
                            int.TryParse(vDataReader.GetValue(0).ToString(), out result);

                        }
                        vDataReader.Close();
                    }

                }
                catch (Exception ex)
                {
                    retry++;
                    if (retry < 5 && this.gynCnx.State != ConnectionState.Open)
                    {
                        continue;
                    }
                    this.lastError = ex.Message;
                    return 0;
                }
                break;
            }
            return result;
        }
        /// <summary>
        /// renvoi une commande partially initialisé pour la connexion courante
        /// </summary>
        /// <returns></returns>
        public DbCommand CreateCommand()
        {
            // No connection is attached; the ExecuteQuery and ExecuteScalar overloads that take a
            // command set it to gynCnx.
            return Factory.CreateCommand();
        }
        /// <summary>
        /// renvoi une commande partially initialisé (Provider, Connéction,Database) pour la connexion courante
        /// </summary>
        /// <param name="SqlQuery"></param>
        /// <returns></returns>
        public DbCommand CreateCommand(string SqlQuery)
        {
            // Holds the gynCnx object current at creation. The executors that take a command
            // reassign Connection before running, so a later Open does not leave the command
            // pointing at an old connection for them.
            DbCommand nDbCommand = Factory.CreateCommand();
            nDbCommand.Connection = gynCnx;
            nDbCommand.CommandText = SqlQuery;
            return nDbCommand;
        }
        /// <summary>
        /// Returns an open reader that the caller must dispose, or null after a final failure, with
        /// the message in lastError.
        /// </summary>
        public DbDataReader ExecuteQuery(string sql, DbTransaction transac)
        {

            Int32 retry = 0;
            DbDataReader vDataReader;

            while (true)
            {
                if (gynCnx.State != ConnectionState.Open) Open();

                DbCommand vDataCommand = Factory.CreateCommand();
            
                vDataCommand.CommandText = sql;
                vDataCommand.Transaction = transac;
                vDataCommand.Connection = this.gynCnx;

                try
                {
                    vDataReader = vDataCommand.ExecuteReader();

                }
                catch (Exception ex)
                {
                    retry++;
                    if (retry < 5 && this.gynCnx.State != ConnectionState.Open)
                    {
                        continue;
                    }
                    this.lastError = ex.Message;
                    return null;
                }
                break;
            }
            return vDataReader;
        }
        public DbDataReader ExecuteQuery(DbCommand cmd, DbTransaction transac)
        {

            Int32 retry = 0;
            DbDataReader vDataReader;

            while (true)
            {
                if (gynCnx.State != ConnectionState.Open) Open();

                cmd.Transaction = transac;
                cmd.Connection = this.gynCnx;

                try
                {
                    // Without a transaction, closing the reader also closes gynCnx, and the next
                    // call reopens it. A transaction needs the connection to stay open until it
                    // ends, so it gets Default.
                    vDataReader = cmd.ExecuteReader(transac == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);

                }
                catch (Exception ex)
                {
                    retry++;
                    if (retry < 5 && this.gynCnx.State != ConnectionState.Open)
                    {
                        continue;
                    }
                    this.lastError = ex.Message;
                    return null;
                }
                break;
            }
            return vDataReader;
        }
        /// <summary>
        /// Keeps whatever Transaction cmd already has and uses CloseConnection, so disposing the
        /// reader closes gynCnx; Find's using block does exactly that.
        /// </summary>
        public DbDataReader ExecuteQuery(DbCommand cmd)
        {

            Int32 retry = 0;
            DbDataReader vDataReader;

            while (true)
            {
                if (gynCnx.State != ConnectionState.Open) Open();


                cmd.Connection = this.gynCnx;

                try
                {
                    vDataReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                }
                catch (Exception ex)
                {
                    retry++;
                    if (retry < 5 && this.gynCnx.State != ConnectionState.Open)
                    {
                        continue;
                    }
                    this.lastError = ex.Message;
                    return null;
                }
                break;
            }
            return vDataReader;
        }
        /// <summary>
        /// Passing -1 keeps the provider's default command timeout.
        /// </summary>
        public int ExecuteNonQuery(string sql, DbTransaction transac)
        {
            return ExecuteNonQuery(sql, -1, transac);
        }
        /// <summary>
        /// TimeOut is in seconds and is applied when it is zero or more; for a DbCommand, zero
        /// means no limit.
        /// </summary>
        public int ExecuteNonQuery(string sql, int timeOut, DbTransaction transac)
        {
            Int32 retry = 0;
            int result;

            while (true)
            {
                if (gynCnx.State != ConnectionState.Open) Open();
                DbCommand cmd = Factory.CreateCommand();
                if (timeOut >= 0)
                {
                    cmd.CommandTimeout = timeOut;
                }
                cmd.CommandText = sql;
                cmd.Transaction = transac;
                cmd.Connection = this.gynCnx;
            
                try
                {
                    result = cmd.ExecuteNonQuery();

                }
                catch (Exception)
                {
                    retry++;
                    if (retry < 5 && this.gynCnx.State != ConnectionState.Open)
                    {
                        continue;
                    }
                    // Unlike the reader helpers, a final failure is rethrown instead of going to
                    // lastError.
                    throw;
                }
                break;
            }
            return result;
        }

        /// <summary>
        /// Returns the first column of the first row. Null means either a failure, with lastError
        /// set, or an empty result, while a SQL NULL comes back as DBNull. cmd keeps its own
        /// Transaction.
        /// </summary>
        public object ExecuteScalar(DbCommand cmd)
        {
            Int32 retry = 0;
            object vScalar;

            while (true)
            {
                if (gynCnx.State != ConnectionState.Open) Open();
                cmd.Connection = this.gynCnx;

                try
                {
                    vScalar = cmd.ExecuteScalar();

                }
                catch (Exception ex)
                {
                    retry++;
                    if (retry < 5 && this.gynCnx.State != ConnectionState.Open)
                    {
                        continue;
                    }
                    this.lastError = ex.Message;
                    return null;
                }
                break;
            }
            return vScalar;
        }


        /// <summary>
        /// Maps each row through ParseObject in reader order. The reader uses CloseConnection, so
        /// the using block closes gynCnx and the next call reopens it. A null reader becomes an
        /// exception carrying lastError.
        /// </summary>
        public List<TEntity> Find<TEntity>(DbCommand cmd, Func<DbDataReader, TEntity> ParseObject)
        {
            using (DbDataReader reader = this.ExecuteQuery(cmd))
            {
                if (reader == null) throw new Exception(this.lastError);
                List<TEntity> entities = new List<TEntity>();
                while (reader.Read())
                {
                    TEntity entity = ParseObject(reader);
                    entities.Add(entity);
                }
                return entities;
            }
        }
        /// <summary>
        /// Passes forcedId 0, so on MySQL this returns 0.
        /// </summary>
        public int AddNew(DbDataAdapter dataAdapter, string tableName, DbTransaction transac = null)
        {
            return AddNew(dataAdapter, tableName, transac, 0);
        }
        /// <summary>
        /// Gives the key for a new row. Firebird advances the generator named G plus the
        /// upper-cased table name, so table client uses GCLIENT, and returns its new value. MySQL
        /// returns forcedId unchanged, and other providers get 0.
        /// </summary>
        public int AddNew(DbDataAdapter dataAdapter, string tableName, DbTransaction transac = null, int forcedId = 0)
        {
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    var cmd = Factory.CreateCommand();
                    cmd.Connection = gynCnx;
                    cmd.Transaction = transac;
                    cmd.CommandText = "SELECT GEN_ID(G" + tableName.ToUpper() + ",1) FROM RDB$DATABASE";
                    // The scalar is boxed as Int64, as this cast requires; unboxing it straight to
                    // int would throw, hence the two casts.
                    var result = (int)(Int64)cmd.ExecuteScalar();
                    cmd.Dispose();

                    return result;
                case Connexion.mysql:
                    return forcedId;
                default:
                    return 0;
            }
        }
        public void SetIdentityInsert(string tableName, bool enable)
        {
            // MySQL and Firebird take a key given in an insert as it is.
            if (DatabaseProvider == Connexion.mysql || DatabaseProvider == Connexion.firebird) return;
            // Issues SET IDENTITY_INSERT, so table T with enable true runs set IDENTITY_INSERT T
            // on; no transaction is attached to the command.
            var cmd = this.Factory.CreateCommand();
            cmd.Connection = gynCnx;
            cmd.CommandText = string.Format("set IDENTITY_INSERT {0} {1}", tableName, enable ? "on" : "off");
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns the trimmed text of column fieldIndex in the first row. It returns an empty
        /// string when there is no row or anything fails, with the message going to lastError.
        /// GetString throws on NULL or a non-text column, which also gives an empty string.
        /// </summary>
        public string LookUpString(string sql, string tableName, DbTransaction transac, int fieldIndex = 0)
        {
            string result = string.Empty;

            try
            {
                using (var cmd = this.Factory.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.Connection = gynCnx;
                    cmd.Transaction = transac;
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            result = reader.GetString(fieldIndex).Trim();
                        }
                        reader.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                this.lastError = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Firebird keeps unquoted names upper-case and pads catalog fields with spaces. The trim
        /// in LookUpString lets the padded name compare equal, but tableName and fieldName must be
        /// given in stored case for the WHERE to match. MySQL gets both names lower-cased, and SHOW
        /// COLUMNS puts the column name first. The final test ignores case.
        /// </summary>
        public bool fieldExists(string tableName, string fieldName, DbTransaction pTransaction)
        {
            var query = string.Empty;
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    query = string.Format("SELECT RDB$FIELD_NAME AS {1} FROM RDB$RELATION_FIELDS AS {0} WHERE RDB$RELATION_NAME = '{0}' and RDB$FIELD_NAME = '{1}'", tableName, fieldName);
                    break;
                case Connexion.mysql:
                    query = string.Format("SHOW COLUMNS FROM {0} like '{1}'", tableName.ToLower(), fieldName.ToLower());
                    break;
                default:
                    break;
            }

            return LookUpString(query, tableName, pTransaction).ToLower() == fieldName.ToLower();

        }
        /// <summary>
        /// Firebird matches an index by exact name when it is neither unique nor a foreign key.
        /// MySQL reads the CREATE TABLE text and tests whether indexName appears anywhere in it, so
        /// a column name containing the same text also counts.
        /// </summary>
        public bool indexExists(string tableName, string indexName, DbTransaction pTransaction)
        {
            var query = string.Empty;
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    query = string.Format(@"SELECT RDB$INDEX_NAME
FROM RDB$INDICES  AS {1}
WHERE RDB$RELATION_NAME='{0}'
AND RDB$INDEX_NAME='{1}'
AND (RDB$UNIQUE_FLAG IS NULL OR RDB$UNIQUE_FLAG = 0)
AND RDB$FOREIGN_KEY IS NULL;", tableName, indexName);
                    return LookUpString(query, indexName, pTransaction).ToLower() == indexName.ToLower();
                    
                case Connexion.mysql:
                    query = string.Format("SHOW CREATE TABLE `{0}`;", tableName.ToLower());
                    // Column 1 of SHOW CREATE TABLE is the statement text; column 0 is the table
                    // name.
                    return LookUpString(query, indexName, pTransaction,1).ToLower().Contains(indexName.ToLower());
                    
                default:
                    
                    break;
            }
            return false;

        }
        /// <summary>
        /// Firebird groups column rows by relation, so a table with columns yields its name once.
        /// MySQL's LIKE uses the lower-cased name as a pattern, in which '_' matches any character.
        /// The returned name is compared ignoring case.
        /// </summary>
        public bool tableExists(string tableName, DbTransaction pTransaction)
        {
            var query = string.Empty;
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    query = string.Format("SELECT RDB$RELATION_NAME AS {0} FROM RDB$RELATION_FIELDS AS {0} WHERE RDB$RELATION_NAME = '{0}' GROUP BY RDB$RELATION_NAME ", tableName);
                    break;
                case Connexion.mysql:
                    query = string.Format("SHOW TABLES LIKE '{0}' ", tableName.ToLower());
                    break;
                default:
                    
                    break;
            }

            return LookUpString(query, tableName, pTransaction).ToLower() == tableName.ToLower();

        }
        /// <summary>
        /// Rebuilds a Firebird column as a text BLOB: it adds fieldName plus text, copies the data,
        /// drops the old column and renames the new one back, so column MEMO passes through
        /// MEMOtext. The copy must come before the drop, or the data is lost. Each step runs on its
        /// own with no transaction, and ExecuteNonQuery rethrows, so a failure midway leaves the
        /// steps already done in place. MySQL does nothing.
        /// </summary>
        public void changeBLOBSubTypeToText(string tableName, string fieldName)
        {
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    ExecuteNonQuery(string.Format("ALTER TABLE {0} ADD {1}text BLOB SUB_TYPE TEXT", tableName, fieldName),null);
                    ExecuteNonQuery(string.Format("UPDATE {0} SET {1}text = {1}", tableName, fieldName), null);
                    ExecuteNonQuery(string.Format("ALTER TABLE {0} DROP {1}", tableName, fieldName), null);
                    ExecuteNonQuery(string.Format("ALTER TABLE {0} ALTER COLUMN {1}text TO {1}", tableName, fieldName), null);
                    break;
                case Connexion.mysql:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Lists table names that contain an underscore, trimmed and upper-cased. The backslash
        /// escapes '_' so that it matches a literal underscore, and Firebird excludes names with
        /// '$', which system relations carry.
        /// </summary>
        public List<String> tables()
        {
            var result = new List<string>();
            var query = string.Empty;
            switch (DatabaseProvider)
            {
                case Connexion.firebird:
                    query = "SELECT DISTINCT RDB$RELATION_NAME FROM RDB$RELATION_FIELDS where RDB$RELATION_NAME like '%\\_%' escape '\\' and not RDB$RELATION_NAME like '%$%'";
                    break;
                case Connexion.mysql:
                    query = "SHOW TABLES LIKE '%\\_%' ";
                    break;
                default:
                    
                    break;
            }
            using (var cmd = this.Factory.CreateCommand())
            {
                cmd.Connection = gynCnx;
                cmd.CommandText = query;
                using (var reader = cmd.ExecuteReader())
                {
                    while(reader.Read())
                    {
                        // Trimming removes Firebird's padding, and upper-casing gives both
                        // providers the same form.
                        result.Add(reader[0].ToString().Trim().ToUpper());
                    }
                    reader.Close();
                }
            }
            return result;
        }


    }
}
