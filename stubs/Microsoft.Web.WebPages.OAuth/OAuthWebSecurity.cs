// Stand-in for Microsoft.Web.WebPages.OAuth.OAuthWebSecurity (external sign-in service), which no registry serves:
// it records the external sign-in clients that AuthConfig.RegisterAuth registers; it talks to no provider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Web.WebPages.OAuth
{
    public static class OAuthWebSecurity
    {
        private static readonly Dictionary<string, IDictionary<string, string>> clients =
            new Dictionary<string, IDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Names of the registered providers, in the order they were registered.</summary>
        public static ICollection<string> RegisteredClientData
        {
            get { lock (clients) { return clients.Keys.ToList(); } }
        }

        public static void RegisterMicrosoftClient(string clientId, string clientSecret)
        {
            Register("microsoft", "clientId", clientId, "clientSecret", clientSecret);
        }

        public static void RegisterTwitterClient(string consumerKey, string consumerSecret)
        {
            Register("twitter", "consumerKey", consumerKey, "consumerSecret", consumerSecret);
        }

        public static void RegisterFacebookClient(string appId, string appSecret)
        {
            Register("facebook", "appId", appId, "appSecret", appSecret);
        }

        public static void RegisterGoogleClient()
        {
            Register("google");
        }

        public static void RegisterYahooClient()
        {
            Register("yahoo");
        }

        private static void Register(string provider, params string[] keysAndValues)
        {
            var settings = new Dictionary<string, string>();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
                settings[keysAndValues[i]] = keysAndValues[i + 1];
            lock (clients)
            {
                if (clients.ContainsKey(provider))
                    throw new ArgumentException("A client named '" + provider + "' is already registered.");
                clients.Add(provider, settings);
            }
        }
    }
}
