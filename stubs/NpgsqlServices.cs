// Stand-in for an Entity Framework 6 provider for PostgreSQL (none is served by the registries here).
// SQL Server's own generator (EntityFramework.SqlServer) writes each command, a few rewrites turn its
// T-SQL into PostgreSQL, and Npgsql runs it. Only what the site's queries need: selects with TOP,
// insert with identity read-back, update and delete.
namespace Npgsql
{
    using System.Data.Common;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.SqlServer;
    using System.Text.RegularExpressions;

    public class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // Fixed token, unlike the real Npgsql provider, which reads the server version from
            // the connection.
            return "2012";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand sql = SqlProviderServices.Instance.CreateCommandDefinition(commandTree).CreateCommand();
            var cmd = new NpgsqlCommand(ToPostgres(sql.CommandText));
            foreach (DbParameter p in sql.Parameters)
            {
                cmd.Parameters.Add(new NpgsqlParameter { ParameterName = p.ParameterName, DbType = p.DbType, Value = p.Value });
            }
            return CreateCommandDefinition(cmd);
        }

        static string ToPostgres(string text)
        {
            text = Regex.Replace(text, @"\[([^\]]*)\]", "\"$1\"");
            Match top = Regex.Match(text, @"TOP \((\d+)\) ");
            if (top.Success)
            {
                text = text.Remove(top.Index, top.Length) + "\nLIMIT " + top.Groups[1].Value;
            }
            text = Regex.Replace(text, @"^INSERT ", "INSERT INTO ");
            text = Regex.Replace(text, @"\s*SELECT ""Id""\s+FROM .*scope_identity\(\)", "\nRETURNING \"Id\"", RegexOptions.Singleline);
            return Regex.Replace(text, @"^DELETE ", "DELETE FROM ");
        }
    }
}
