// Part of the stand-in for WebMatrix.WebData (ASP.NET simple membership), which no registry serves:
// a role provider over webpages_roles and webpages_UsersInRoles, for <roleManager> in Web.config, so that
// System.Web.Security.Roles and [Authorize(Roles = ...)] work. Role names compare as the database collation does.
using System;
using System.Configuration.Provider;
using System.Data.Common;
using System.Web.Security;

namespace WebMatrix.WebData
{
    public class SimpleRoleProvider : RoleProvider
    {
        private const string UserRolesJoin = " FROM " + MembershipDatabase.RolesTable + " r JOIN " + MembershipDatabase.UsersInRolesTable + " ur ON ur.roleId = r.roleid";

        public override string ApplicationName { get; set; }

        private static string UserJoin
        {
            get
            {
                return UserRolesJoin + " JOIN " + MembershipDatabase.UserTable + " u ON u." + MembershipDatabase.UserIdColumn + " = ur.userId";
            }
        }

        public override string[] GetRolesForUser(string username)
        {
            using (DbConnection conn = MembershipDatabase.Open())
                return MembershipDatabase.Strings(conn, "SELECT r.rolename" + UserJoin + " WHERE u." + MembershipDatabase.UserNameColumn + " = @p0", username).ToArray();
        }

        public override string[] GetUsersInRole(string roleName)
        {
            using (DbConnection conn = MembershipDatabase.Open())
                return MembershipDatabase.Strings(conn, "SELECT u." + MembershipDatabase.UserNameColumn + UserJoin + " WHERE r.rolename = @p0", roleName).ToArray();
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            using (DbConnection conn = MembershipDatabase.Open())
                return Convert.ToInt32(MembershipDatabase.Scalar(conn, null, "SELECT COUNT(*)" + UserJoin + " WHERE u." +
                    MembershipDatabase.UserNameColumn + " = @p0 AND r.rolename = @p1", username, roleName)) > 0;
        }

        public override bool RoleExists(string roleName)
        {
            using (DbConnection conn = MembershipDatabase.Open())
                return MembershipDatabase.GetRoleId(conn, null, roleName) >= 0;
        }

        /// <summary>Puts each user in each role it is not in yet; an unknown user or role undoes it all.</summary>
        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            ForEachPair(usernames, roleNames, (conn, tx, userId, roleId) =>
            {
                if (Convert.ToInt32(MembershipDatabase.Scalar(conn, tx, "SELECT COUNT(*) FROM " + MembershipDatabase.UsersInRolesTable +
                        " WHERE userId = @p0 AND roleId = @p1", userId, roleId)) == 0)
                    MembershipDatabase.Execute(conn, tx, "INSERT INTO " + MembershipDatabase.UsersInRolesTable + " (userId, roleId) VALUES (@p0, @p1)", userId, roleId);
            });
        }

        /// <summary>Takes each user out of each role; an unknown user or role undoes it all.</summary>
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            ForEachPair(usernames, roleNames, (conn, tx, userId, roleId) =>
                MembershipDatabase.Execute(conn, tx, "DELETE FROM " + MembershipDatabase.UsersInRolesTable + " WHERE userId = @p0 AND roleId = @p1", userId, roleId));
        }

        private static void ForEachPair(string[] usernames, string[] roleNames, Action<DbConnection, DbTransaction, int, int> action)
        {
            using (DbConnection conn = MembershipDatabase.Open())
            using (DbTransaction tx = conn.BeginTransaction())
            {
                foreach (string roleName in roleNames)
                {
                    int roleId = MembershipDatabase.GetRoleId(conn, tx, roleName);
                    if (roleId < 0)
                        throw new ProviderException("The role '" + roleName + "' was not found.");
                    foreach (string username in usernames)
                    {
                        int userId = MembershipDatabase.GetUserId(conn, tx, username);
                        if (userId < 0)
                            throw new ProviderException("The user '" + username + "' was not found.");
                        action(conn, tx, userId, roleId);
                    }
                }
                tx.Commit();
            }
        }

        public override void CreateRole(string roleName) { throw new NotSupportedException(); }
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) { throw new NotSupportedException(); }
        public override string[] FindUsersInRole(string roleName, string usernameToMatch) { throw new NotSupportedException(); }
        public override string[] GetAllRoles() { throw new NotSupportedException(); }
    }
}
