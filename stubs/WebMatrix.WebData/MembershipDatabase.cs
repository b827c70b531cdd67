// Part of the stand-in for WebMatrix.WebData (ASP.NET simple membership), which no registry serves:
// the user table named by WebSecurity.InitializeDatabaseConnection and the webpages_* tables, reached through ADO.NET.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Web.Helpers;

namespace WebMatrix.WebData
{
    internal static class MembershipDatabase
    {
        internal const string MembershipTable = "webpages_Membership";
        internal const string RolesTable = "webpages_roles";
        internal const string UsersInRolesTable = "webpages_UsersInRoles";

        private static ConnectionStringSettings connection;
        internal static string UserTable { get; private set; }
        internal static string UserIdColumn { get; private set; }
        internal static string UserNameColumn { get; private set; }

        internal static void Initialize(string connectionStringName, string userTableName, string userIdColumn, string userNameColumn)
        {
            var settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (settings == null)
                throw new InvalidOperationException("Connection string '" + connectionStringName + "' was not found.");
            connection = settings;
            UserTable = userTableName;
            UserIdColumn = userIdColumn;
            UserNameColumn = userNameColumn;
        }

        internal static DbConnection Open()
        {
            if (connection == null)
                throw new InvalidOperationException("WebSecurity.InitializeDatabaseConnection must be called first.");
            var factory = DbProviderFactories.GetFactory(connection.ProviderName);
            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = connection.ConnectionString;
            conn.Open();
            return conn;
        }

        /// <summary>Builds a command whose parameters @p0, @p1, ... take the given values in order.</summary>
        internal static DbCommand Command(DbConnection conn, DbTransaction tx, string sql, params object[] values)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.Transaction = tx;
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = values[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        internal static object Scalar(DbConnection conn, DbTransaction tx, string sql, params object[] values)
        {
            using (DbCommand cmd = Command(conn, tx, sql, values))
            {
                object result = cmd.ExecuteScalar();
                return result == DBNull.Value ? null : result;
            }
        }

        internal static int Execute(DbConnection conn, DbTransaction tx, string sql, params object[] values)
        {
            using (DbCommand cmd = Command(conn, tx, sql, values))
                return cmd.ExecuteNonQuery();
        }

        internal static List<string> Strings(DbConnection conn, string sql, params object[] values)
        {
            var list = new List<string>();
            using (DbCommand cmd = Command(conn, null, sql, values))
            using (DbDataReader reader = cmd.ExecuteReader())
                while (reader.Read())
                    list.Add(reader.GetValue(0).ToString());
            return list;
        }

        /// <returns>The user's id, or -1 when no user has that name.</returns>
        internal static int GetUserId(DbConnection conn, DbTransaction tx, string userName)
        {
            object id = Scalar(conn, tx, "SELECT " + UserIdColumn + " FROM " + UserTable + " WHERE " + UserNameColumn + " = @p0", userName);
            return id == null ? -1 : Convert.ToInt32(id);
        }

        /// <returns>The role's id, or -1 when no role has that name.</returns>
        internal static int GetRoleId(DbConnection conn, DbTransaction tx, string roleName)
        {
            object id = Scalar(conn, tx, "SELECT roleid FROM " + RolesTable + " WHERE rolename = @p0", roleName);
            return id == null ? -1 : Convert.ToInt32(id);
        }

        /// <summary>
        /// Checks the password against the user's stored hash and counts failures.
        /// </summary>
        /// <returns>The user name as stored, or null when the user, its account or the password does not match, or the account is unconfirmed.</returns>
        internal static string CheckPassword(string userName, string password)
        {
            using (DbConnection conn = Open())
            {
                string storedName = null, hash = null;
                bool confirmed = false;
                int userId = -1;
                using (DbCommand cmd = Command(conn, null,
                    "SELECT u." + UserIdColumn + ", u." + UserNameColumn + ", m.Password, m.IsConfirmed FROM " + UserTable + " u JOIN " +
                    MembershipTable + " m ON m.UserId = u." + UserIdColumn + " WHERE u." + UserNameColumn + " = @p0", userName))
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        userId = Convert.ToInt32(reader.GetValue(0));
                        storedName = reader.GetValue(1).ToString();
                        hash = reader.IsDBNull(2) ? null : reader.GetString(2);
                        confirmed = !reader.IsDBNull(3) && Convert.ToBoolean(reader.GetValue(3));
                    }
                }
                if (userId < 0 || !confirmed)
                    return null;
                if (hash == null || password == null || !Crypto.VerifyHashedPassword(hash, password))
                {
                    Execute(conn, null, "UPDATE " + MembershipTable + " SET PasswordFailuresSinceLastSuccess = PasswordFailuresSinceLastSuccess + 1, " +
                        "LastPasswordFailureDate = @p1 WHERE UserId = @p0", userId, DateTime.UtcNow);
                    return null;
                }
                Execute(conn, null, "UPDATE " + MembershipTable + " SET PasswordFailuresSinceLastSuccess = 0 WHERE UserId = @p0", userId);
                return storedName;
            }
        }
    }
}
