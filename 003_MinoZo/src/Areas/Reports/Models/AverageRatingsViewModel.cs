/*
 * Holds one decimal average rating labelled by user name and category.
 */
namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class AverageRatingsViewModel
  {
    public decimal avg_rating { get; set; }
    public string user_name { get; set; }
    public string category { get; set; }
  }
}
