// Stand-in for MySQL's EF6 provider (not served): the DbProviderServices that Entity Framework finds under the
// invariant name MySql.Data.MySqlClient. It builds MySqlCommands from EF's command trees and hands them to MySql.Data.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    public sealed class MySqlProviderServices : DbProviderServices
    {
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            MySqlCommand command = new MySqlCommand();
            command.CommandText = SqlGenerator.Generate(commandTree, command.Parameters);
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "MariaDB";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MySqlProviderManifest();
        }
    }
}
