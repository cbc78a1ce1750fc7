using System.Configuration;
using RallaLin.database;
using Xunit;

// The database tests share the servers' tables.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RallaLin.Tests
{
    /// <summary>
    /// Opens a Connexion on a connection string of App.config ("mysql" or "firebird").
    /// </summary>
    static class Db
    {
        public static Connexion Create(string server)
        {
            var setting = ConfigurationManager.ConnectionStrings[server];
            return new Connexion { DatabaseProvider = setting.ProviderName, connectionString = setting.ConnectionString };
        }

        public static Connexion Open(string server)
        {
            var cnx = Create(server);
            Assert.True(cnx.Open(), cnx.lastError);
            return cnx;
        }
    }
}
