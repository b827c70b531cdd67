/*
 * Carries a user's numeric id and name as settable properties.
 */
namespace Helpdesk.WebUI.ViewModels
{
    public class UserViewModel
    {
        public int userId { get; set; }
        public string userName { get; set; }
    }
}
