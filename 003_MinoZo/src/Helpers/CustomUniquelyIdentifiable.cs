/*
 * Declares an internal contract exposing a read-only string UniqueId.
 */
namespace Helpdesk.WebUI.Helpers
{
    internal interface ICustomUniquelyIdentifiable
    {
        string UniqueId { get; }
    }
}
