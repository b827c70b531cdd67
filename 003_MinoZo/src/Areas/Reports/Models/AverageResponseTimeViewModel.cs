/*
 * Holds one decimal average first-response value paired with a user name.
 */
namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class AverageResponseTimeViewModel
  {
    public decimal avg_first_response { get; set; }
    public string user_name { get; set; }
  }
}
