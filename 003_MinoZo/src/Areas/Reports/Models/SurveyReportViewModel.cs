/*
 * Holds one survey answer row: the survey, question and answer text, with two integer counts and a
 * percentage.
 */
namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class SurveyReportViewModel
  {
    public int survey_id { get; set; }
    public string survey_name { get; set; }
    public string option_type { get; set; }
    public string question_text { get; set; }
    public string answer { get; set; }
    public int number_ans { get; set; }
    public int total_count { get; set; }
    public double percentage { get; set; }
  }
}
