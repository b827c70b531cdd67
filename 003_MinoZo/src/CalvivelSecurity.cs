using System.Web.Security;
using WebMatrix.WebData;

namespace Helpdesk.WebUI
{
    public static class CalvivelSecurity
    {
        /// <summary>
        /// Creates a user and its membership account, active and in the given roles.
        /// status tells whether it worked; on success the result is the confirmation token (null unless one was asked for).
        /// SimpleMembership keeps no password question, answer or provider key: those are not stored.
        /// </summary>
        public static string CreateAccount(string userName, string password, string email, string fullName,
            string passwordQuestion, string passwordAnswer, object providerUserKey, int clientId, int userType,
            bool requireConfirmationToken, string[] roles, out MembershipCreateStatus status)
        {
            try
            {
                string token = WebSecurity.CreateUserAndAccount(userName, password,
                    new { email = email, firstName = fullName, clientId = clientId, userType = userType, activeUser = true },
                    requireConfirmationToken);
                if (roles != null && roles.Length > 0)
                {
                    Roles.AddUserToRoles(userName, roles);
                }
                status = MembershipCreateStatus.Success;
                return token;
            }
            catch (MembershipCreateUserException e)
            {
                status = e.StatusCode;
                return null;
            }
        }
    }
}
