using System;
using MySql.Data.MySqlClient;

namespace Helpdesk.WebUI.Http.Tests
{
    /// <summary>The app's database, as tools/db.sh sets it up; @p0, @p1, ... are the arguments in order, null as NULL.</summary>
    public static class AppDatabase
    {
        public const string ConnectionString = "server=127.0.0.1;port=3306;database=minozo;uid=minozo;pwd=minozo;SslMode=None";

        public static object Scalar(string sql, params object[] args)
        {
            return Run(sql, args, command => command.ExecuteScalar());
        }

        /// <summary>Runs sql and returns the id it inserted, if any.</summary>
        public static int Insert(string sql, params object[] args)
        {
            return Run(sql, args, command => { command.ExecuteNonQuery(); return (int)command.LastInsertedId; });
        }

        public static T Run<T>(string sql, object[] args, Func<MySqlCommand, T> run)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                return run(command);
            }
        }
    }
}
