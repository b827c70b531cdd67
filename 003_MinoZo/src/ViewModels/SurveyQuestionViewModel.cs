/*
 * Builds a form model for a survey question from the shared database context. An id of 0 yields a
 * new empty question with every survey option listed and none selected. Any other id loads that
 * question and preselects its linked options.
 */
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using System.Linq;
using System.Web.Mvc;

namespace Helpdesk.WebUI.ViewModels
{
    public class SurveyQuestionViewModel
    {
        public virtual SurveyQuestions surveyQuestion { get; set; }

        public virtual MultiSelectList questionOptions { get; set; }

        public SurveyQuestionViewModel(int surveyQuestionId)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            if (surveyQuestionId == 0)
            {
                surveyQuestion = new SurveyQuestions();
                questionOptions = new MultiSelectList(context.surveyOptions.ToList(), "ID", "optionText");
                return;
            }
            surveyQuestion = context.surveyQuestions.Find(surveyQuestionId);
            // Preselected values are the option IDs from the question's link rows for this id,
            // matched against the list's ID value field.
            questionOptions = new MultiSelectList(context.surveyOptions.ToList(), "ID", "optionText", surveyQuestion.surveyQuestionOptions.Where(s => s.surveyQuestionId == surveyQuestionId).Select(s => s.surveyOption.ID));
        }

        public SurveyQuestionViewModel()
            : this(0)
        {

        }
    }

}
