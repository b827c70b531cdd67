using Microsoft.Web.WebPages.OAuth;
using System;
using System.Linq;
using System.Web;

namespace Helpdesk.WebUI
{
    /// <summary>
    /// Class AuthConfig
    /// </summary>
    public class AuthConfig
    {
        /// <summary>
        /// Registers the authentication.
        /// </summary>
        public static void RegisterAuth()
        {
            // To let users of this site log in using their accounts from other sites such as Microsoft, Facebook, and Twitter,
            // you must update this site. For more information visit http://go.microsoft.com/fwlink/?LinkID=252166

            // to add external authentication, look in web.config appSettings for AddExternalLogin
            // it must equal true, otherwise external authentication will be skipped
            bool addExternalLogin = bool.Parse( (System.Configuration.ConfigurationManager.AppSettings["AddExternalLogin"] == "" || System.Configuration.ConfigurationManager.AppSettings["AddExternalLogin"] == null) ? "false" :System.Configuration.ConfigurationManager.AppSettings["AddExternalLogin"]);
            // bool.Parse throws on anything other than "true" or "false"; a missing or empty
            // setting means false. Google and Yahoo below are registered whenever the flag is on,
            // since they take no keys here.
            if (addExternalLogin)
            {
                // Microsoft
                if (System.Configuration.ConfigurationManager.AppSettings["MicrosoftClientId"].Trim() != "" && System.Configuration.ConfigurationManager.AppSettings["MicrosoftClientSecret"].Trim() != "")
                {
                    // The client is registered only when both values are non-blank after trimming.
                    // Each key must still exist in appSettings, because Trim on a missing one
                    // throws.
                    OAuthWebSecurity.RegisterMicrosoftClient(
                        clientId: System.Configuration.ConfigurationManager.AppSettings["MicrosoftClientId"].Trim(),
                        clientSecret: System.Configuration.ConfigurationManager.AppSettings["MicrosoftClientSecret"].Trim());
                }

                // Twitter
                if (System.Configuration.ConfigurationManager.AppSettings["TwitterConsumerKey"].Trim() != "" && System.Configuration.ConfigurationManager.AppSettings["TwitterConsumerSecret"].Trim() != "")
                {
                    // The Microsoft rule applies here too: both Twitter keys must be present, and
                    // if either is blank, registration is skipped.
                    OAuthWebSecurity.RegisterTwitterClient(
                        consumerKey: System.Configuration.ConfigurationManager.AppSettings["TwitterConsumerKey"].Trim(),
                        consumerSecret: System.Configuration.ConfigurationManager.AppSettings["TwitterConsumerSecret"].Trim());
                }

                // Facebook
                if (System.Configuration.ConfigurationManager.AppSettings["FacebookAppId"].Trim() != "" && System.Configuration.ConfigurationManager.AppSettings["FacebookAppSecret"].Trim() != "")
                {
                    // The Microsoft rule applies here too, for the Facebook app id and secret.
                    OAuthWebSecurity.RegisterFacebookClient(
                        appId: System.Configuration.ConfigurationManager.AppSettings["FacebookAppId"].Trim(),
                        appSecret: System.Configuration.ConfigurationManager.AppSettings["FacebookAppSecret"].Trim());
                }

                // Google
                OAuthWebSecurity.RegisterGoogleClient();

                // Yahoo
                OAuthWebSecurity.RegisterYahooClient();
            }
        }
    }
}
