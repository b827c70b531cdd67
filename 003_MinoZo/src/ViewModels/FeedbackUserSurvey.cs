/*
 * Plain data holders for one user's survey form: the survey, the client and user it is for, and
 * its questions, each with its options.
 */
using System.Collections.Generic;
using System.Web;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.ViewModels
{
    public class UserSurvey
    {
        public Survey survey { get; set; }
        public int clientId { get; set; }
        public int userId { get; set; }
        public IList<UserSurveyQuestion> surveyQuestions { get; set; }
    }

    public class UserSurveyQuestion
    {
        public int ID { get; set; }
        public string questionText { get; set; }
        /// <summary>
        /// Only the answer slot is left empty; FeedbackViewModel never sets it.
        /// </summary>
        public string questionAns { get; set; }
        public IList<QuestionOptions> options { get; set; }
    }

    public class QuestionOptions
    {
        public int ID { get; set; }
        public string optionText { get; set; }
        public string optionType { get; set; }
    }
}
