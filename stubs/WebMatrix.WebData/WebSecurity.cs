// Stand-in for WebMatrix.WebData.WebSecurity (ASP.NET simple membership), which no registry serves:
// accounts are rows of the application's user table plus webpages_Membership, passwords hashed with System.Web.Helpers.Crypto,
// sign-in through forms authentication.
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Web;
using System.Web.Helpers;
using System.Web.Security;

namespace WebMatrix.WebData
{
    public static class WebSecurity
    {
        /// <summary>
        /// Points membership at the connection string and at the application's user table, its id and its user name column.
        /// The tables come from the application's schema; autoCreateTables (false where the app calls it) is not supported.
        /// </summary>
        public static void InitializeDatabaseConnection(string connectionStringName, string userTableName, string userIdColumn,
                                                        string userNameColumn, bool autoCreateTables)
        {
            if (autoCreateTables)
                throw new NotSupportedException("autoCreateTables");
            MembershipDatabase.Initialize(connectionStringName, userTableName, userIdColumn, userNameColumn);
        }

        /// <summary>The id of the signed-in user, or -1 when nobody is signed in.</summary>
        public static int CurrentUserId
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null || context.User == null || !context.User.Identity.IsAuthenticated)
                    return -1;
                using (DbConnection conn = MembershipDatabase.Open())
                    return MembershipDatabase.GetUserId(conn, null, context.User.Identity.Name);
            }
        }

        /// <summary>
        /// Adds a row to the user table, with the user name and the columns named by propertyValues' properties, and its account.
        /// </summary>
        /// <returns>The confirmation token the account must be confirmed with when one is required, else null.</returns>
        public static string CreateUserAndAccount(string userName, string password, object propertyValues = null, bool requireConfirmationToken = false)
        {
            if (string.IsNullOrEmpty(userName))
                throw new MembershipCreateUserException(MembershipCreateStatus.InvalidUserName);
            if (string.IsNullOrEmpty(password))
                throw new MembershipCreateUserException(MembershipCreateStatus.InvalidPassword);

            var columns = new[] { MembershipDatabase.UserNameColumn }.ToList();
            var values = new[] { (object)userName }.ToList();
            if (propertyValues != null)
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(propertyValues))
                    if (!property.Name.Equals(MembershipDatabase.UserNameColumn, StringComparison.OrdinalIgnoreCase))
                    {
                        columns.Add(property.Name);
                        values.Add(property.GetValue(propertyValues));
                    }

            string token = requireConfirmationToken ? Crypto.GenerateSalt(16).TrimEnd('=').Replace('+', '-').Replace('/', '_') : null;
            using (DbConnection conn = MembershipDatabase.Open())
            using (DbTransaction tx = conn.BeginTransaction())
            {
                if (MembershipDatabase.GetUserId(conn, tx, userName) >= 0)
                    throw new MembershipCreateUserException(MembershipCreateStatus.DuplicateUserName);
                MembershipDatabase.Execute(conn, tx, "INSERT INTO " + MembershipDatabase.UserTable + " (" + string.Join(", ", columns) +
                    ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", values.ToArray());
                int userId = MembershipDatabase.GetUserId(conn, tx, userName);
                DateTime now = DateTime.UtcNow;
                MembershipDatabase.Execute(conn, tx, "INSERT INTO " + MembershipDatabase.MembershipTable +
                    " (UserId, CreateDate, ConfirmationToken, IsConfirmed, PasswordFailuresSinceLastSuccess, Password, PasswordChangedDate, PasswordSalt)" +
                    " VALUES (@p0, @p1, @p2, @p3, 0, @p4, @p1, '')", userId, now, token, token == null, Crypto.HashPassword(password));
                tx.Commit();
            }
            return token;
        }

        /// <summary>Signs the user in with a forms authentication cookie when the password matches a confirmed account.</summary>
        public static bool Login(string userName, string password, bool persistCookie = false)
        {
            string storedName = MembershipDatabase.CheckPassword(userName, password);
            if (storedName == null)
                return false;
            FormsAuthentication.SetAuthCookie(storedName, persistCookie);
            return true;
        }

        public static void Logout()
        {
            FormsAuthentication.SignOut();
        }
    }
}
