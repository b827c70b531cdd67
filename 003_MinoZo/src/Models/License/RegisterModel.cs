using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Helpdesk.WebUI.Models.License
{
    /// <summary>
    /// What the licence registration form posts.
    /// </summary>
    public class RegisterModel
    {
        [Required]
        [DisplayName("Serial Number")]
        public string serialNum { get; set; }

        [DisplayName("Name")]
        public string clientName { get; set; }

        [DisplayName("Organization")]
        public string organization { get; set; }
    }
}
