/*
 * Shows a survey form to the signed-in user and stores the submitted answers. The POST action
 * rebuilds the survey from raw form keys: the survey ID, each question's ID and option type, and
 * answer fields named by question index. All answers and the feedback record are added to the
 * context and written by one SaveChanges. The browser is then redirected to a confirmation page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Feedback;
using Helpdesk.WebUI.ViewModels;

namespace Helpdesk.WebUI.Areas.Feedback.Controllers
{
    [Authorize]
    public class UserFeedbackController : Helpdesk.WebUI.Controllers.CalvivelBaseController
    {
        [HttpGet]
        public ActionResult Create()
        {
            FeedbackViewModel fvm = new FeedbackViewModel(User.Identity.Name);
            return View(fvm);
        }

        [HttpPost]
        public ActionResult Create(FormCollection collection)
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            // the feedback is the signed-in user's
            var submitter = db.user.First(u => u.userName == User.Identity.Name);
            UserFeedback uf = new UserFeedback
            {
                ID = 0,
                clientId = submitter.clientId,
                feedbackDate = System.DateTime.Now,
                feedbackSubmittedByUserId = submitter.userId,
                feedbackAnswers = new List<UserFeedbackAnswers>(),
                surveyId = int.Parse(collection["userSurvey.survey.ID"])
            };
            string[] keys = collection.AllKeys;
            foreach (string key in keys)
            {
                // Picks question ID fields such as userSurvey.surveyQuestions[2].ID and skips the
                // survey's own field, userSurvey.survey.ID.
                if (key.Contains(".ID") && ! (key.Contains("survey.ID")))
                {
                    // The text between the first '[' and the first ']' is the question index; for
                    // userSurvey.surveyQuestions[2].ID that gives 2.
                    int index = key.IndexOf('[') + 1;
                    int index2 = key.IndexOf(']');
                    string questionIndexStr = key.Substring(index, index2 - index);
                    int questionIndex = int.Parse(questionIndexStr);
                    string questionType = collection["userSurvey.surveyQuestions[" + questionIndex + "].options[0].optionType"];
                    string answer;
                    if (questionType == "Checkbox") // Checkbox question
                    {
                        StringBuilder ans = new StringBuilder();
                        // Checkbox fields for question 2 are named 2_options_..., and their values
                        // are joined with commas. Selected values a and b give a,b once the
                        // trailing comma is dropped, and no selection gives an empty string.
                        string currSelStr = questionIndex + "_options_";
                        Predicate<string> cbPredicate = delegate(string k) { return k.StartsWith(currSelStr); };
                        string[] cbList = Array.FindAll(keys, cbPredicate);
                        foreach (string cb in cbList)
                        {
                            ans.Append(collection[cb]).Append(",");
                        }
                        if (cbList.Count() > 0)
                        {
                            ans.Remove(ans.Length - 1, 1);
                        }
                        answer = ans.ToString();
                    }
                    else
                    {
                        // Other question types post one field named by index, such as 2_options;
                        // if that field is missing, the answer is null.
                        answer = collection[questionIndex + "_options"];
                    }
                    UserFeedbackAnswers fa = new UserFeedbackAnswers 
                    {
                        ID = 0,
                        questionId = int.Parse(collection["userSurvey.surveyQuestions[" + questionIndex + "].ID"]),
                        answer = answer
                    };
                    uf.feedbackAnswers.Add(fa);
                    // The answer is attached to the feedback's collection and is also added to the
                    // context directly; both are written by the SaveChanges below.
                    db.userFeedbackAnswers.Add(fa);
                }
            }
            db.userFeedback.Add(uf);
            db.SaveChanges();
            // Redirecting after the POST means a browser refresh reloads the confirmation page
            // instead of posting the answers again.
            return RedirectToAction("FeedbackComplete");
        }


        public ActionResult FeedbackComplete()
        {
            return View();
        }

        /// <summary>
        /// Uses the culture-sensitive string.StartsWith overload, and a null s1 throws.
        /// </summary>
        private bool startsWith(string s1, string s2)
        {
            return s1.StartsWith(s2);
        }
    }
}
