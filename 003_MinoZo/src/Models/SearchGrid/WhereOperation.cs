using Helpdesk.WebUI.Helpers;
using System.Web;

namespace Helpdesk.WebUI.Models.SearchGrid
{
    /// <summary>
    /// Values are set explicitly and the StringValue codes are the short operator tokens, so each
    /// code stays tied to its number however the members are reordered.
    /// </summary>
    public enum WhereOperation
    {
        /// <summary>
        /// Equal operation.
        /// </summary>
        [StringValue("eq")]
        Equal = 0,
        /// <summary>
        /// Not equal operation.
        /// </summary>
        [StringValue("ne")]
        NotEqual = 1,
        /// <summary>
        /// Contains operation.
        /// </summary>
        [StringValue("cn")]
        Contains = 2,
        /// <summary>
        /// Less than operation.
        /// </summary>
        [StringValue("lt")]
        LessThan = 3,
        /// <summary>
        /// Less than or equal operation.
        /// </summary>
        [StringValue("le")]
        LessThanOrEqual = 4,
        /// <summary>
        /// Greater than operation.
        /// </summary>
        [StringValue("gt")]
        GreaterThan = 5,
        /// <summary>
        /// Greater than or equal operation.
        /// </summary>
        [StringValue("ge")]
        GreaterThanOrEqual = 6
    }
}
