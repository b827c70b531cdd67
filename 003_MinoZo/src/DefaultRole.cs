namespace Helpdesk.WebUI
{
    /// <summary>
    /// Role names for [Authorize(Roles = ...)].
    /// </summary>
    public static class DefaultRole
    {
        public const string Admin = "admin";
    }
}
