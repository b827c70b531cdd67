using System.Text.RegularExpressions;

namespace Helpdesk.WebUI.Helpers
{
    public static class SeoExtensions
    {
        /// <summary>
        /// The lower-case slug put in a URL for a title: runs of anything but letters and digits become one "-".
        /// </summary>
        public static string ToSeoUrl(this string title)
        {
            return Regex.Replace((title ?? "").ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
        }
    }
}
