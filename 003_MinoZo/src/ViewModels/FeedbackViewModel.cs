/*
 * Builds a user's feedback form from the shared database context. It picks an enabled survey and
 * resolves the user by name. It then copies each linked question, with its options, into the
 * UserSurvey view model. The parameterless constructor leaves every member null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Helpdesk.Domain.Entities.Feedback;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.ViewModels
{
    public class FeedbackViewModel
    {
        public virtual UserFeedback feedback { get; set; }
        public virtual IEnumerable<UserFeedbackAnswers> answer { get; set; }

        public virtual UserSurvey userSurvey { get; set; }
        

        public FeedbackViewModel() { }

        public FeedbackViewModel(string userName)
        {
            MinoZoDB context  = HelpdeskDBContext.Context;
            userSurvey              = new UserSurvey();
            // Only one enabled survey is taken. With none, survey stays null.
            userSurvey.survey       = context.surveys.FirstOrDefault(s=>s.enabled==true);
            // The list is created before the early return, so the view still gets an empty,
            // non-null list.
            userSurvey.surveyQuestions = new List<UserSurveyQuestion>();

            var calvivelUser = context.user.FirstOrDefault(u => u.userName == userName);
            // no survey is open, or the user is unknown: nothing to answer
            if (userSurvey.survey == null || calvivelUser == null)
                return;

            userSurvey.userId = calvivelUser.userId;
            // clientId is copied from the user's own record, not from the survey.
            userSurvey.clientId = calvivelUser.clientId;
            
            foreach (var ssq in userSurvey.survey.surveySurveyQuestions)
            {
                // Each link row carries only surveyQuestionId, so the question itself is looked up
                // in the context. Questions follow the order of the link rows.
                var sq = context.surveyQuestions.FirstOrDefault(s => s.ID == ssq.surveyQuestionId);
                UserSurveyQuestion userQuest = new UserSurveyQuestion();
                userQuest.questionText = sq.questionText;
                userQuest.ID = sq.ID;
                userQuest.options = new List<QuestionOptions>();
                foreach (var sso in sq.surveyQuestionOptions)
                {
                    var so = context.surveyOptions.FirstOrDefault(s => s.ID == sso.surveyOptionsId);
                    QuestionOptions option = new QuestionOptions();
                    option.ID = so.ID;
                    option.optionText = so.optionText;
                    // The option type is passed on as its codeDesc text rather than as an entity.
                    option.optionType = so.optionType.codeDesc;
                    userQuest.options.Add(option);
                }
                
                userSurvey.surveyQuestions.Add(userQuest);
            }
        }
     }
}
