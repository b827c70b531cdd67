// Stand-in for Microsoft.Web.WebPages.OAuth.OAuthWebSecurity (external sign-in service), which no registry serves:
// it records the external sign-in clients that AuthConfig.RegisterAuth registers; it talks to no provider.
using System;
using System.Collections.Generic;

namespace Microsoft.Web.WebPages.OAuth
{
    public static class OAuthWebSecurity
    {
        private static readonly HashSet<string> clients = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static void RegisterMicrosoftClient(string clientId, string clientSecret)
        {
            Register("microsoft");
        }

        public static void RegisterTwitterClient(string consumerKey, string consumerSecret)
        {
            Register("twitter");
        }

        public static void RegisterFacebookClient(string appId, string appSecret)
        {
            Register("facebook");
        }

        public static void RegisterGoogleClient()
        {
            Register("google");
        }

        public static void RegisterYahooClient()
        {
            Register("yahoo");
        }

        private static void Register(string provider)
        {
            lock (clients)
            {
                if (!clients.Add(provider))
                    throw new ArgumentException("A client named '" + provider + "' is already registered.");
            }
        }
    }
}
