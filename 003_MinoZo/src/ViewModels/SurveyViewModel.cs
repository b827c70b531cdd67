/*
 * Builds a form model for a survey from the shared database context. An id of 0 yields a new empty
 * survey with every question listed and none selected. Any other id loads that survey and
 * preselects its linked questions.
 */
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using System.Linq;
using System.Web.Mvc;

namespace Helpdesk.WebUI.ViewModels
{
    public class SurveyViewModel
    {
        public virtual Survey survey { get; set; }

        public virtual MultiSelectList questions { get; set; }

        public SurveyViewModel(int surveyId)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            if (surveyId == 0)
            {
                survey = new Survey();
                questions = new MultiSelectList(context.surveyQuestions.ToList(), "ID", "questionText");
                return;
            }
            survey = context.surveys.Find(surveyId);
            // Preselected values are the question IDs from the survey's link rows whose surveyId
            // matches.
            questions = new MultiSelectList(context.surveyQuestions.ToList(), "ID", "questionText", survey.surveySurveyQuestions.Where(s => s.surveyId == surveyId).Select(s => s.surveyQuestion.ID));
        }
        
        public SurveyViewModel()
            : this(0)
        {
            
        }
    }
}
