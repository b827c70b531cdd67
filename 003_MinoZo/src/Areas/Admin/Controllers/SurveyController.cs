/*
 * Manages surveys and the questions linked to them through SurveySurveyQuestions rows. GetData
 * pages surveys for the admin grid, and the GET Create and Edit actions return the Edit partial
 * with a SurveyViewModel. The POST actions take the survey fields plus a comma-separated list of
 * question ids. Create builds one link per listed id, and Edit adds links for newly listed ids and
 * removes links whose ids are no longer listed, before saving. GetQuestions returns the question
 * texts linked to one survey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Transactions;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.WebUI.ViewModels;
using Helpdesk.WebUI.Controllers;
using System.Data;
using System.Data.SqlClient;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    /// <summary>
    /// Cached for 10 seconds for each set of parameters and Cookie header, and the class-level
    /// Authorize puts every action behind the admin role.
    /// </summary>
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles="admin")]
    public class SurveyController : AdminController
    {
        public ActionResult Index ()
        {
            return View ();
        }
        
        //Get the surveys
        [HttpPost]
        public JsonResult GetData (string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            
            MinoZoDB context = HelpdeskDBContext.Context;
            
            var query = context.surveys.AsQueryable ();
              
            query = query.SetWhereAndOrder (filters, _search, sidx, sord);
               
            int pageIndex = page - 1;
            int count = query.Count ();
            // Same paging arithmetic as the other grids: 25 surveys at 10 rows a page gives 3
            // pages.
            int total = (int)Math.Ceiling ((float)count / (float)rows);

            query = query.Skip (pageIndex * rows).Take (rows); 

            var data = new {
                total = total,
                page = page,
                records = count,
                rows = (from s in query.ToList ()
                        select new {
                            id = s.ID,
                            cell = new string[] {
                                s.ID.ToString (),
                                s.surveyName,
                                s.surveyText,
                                s.enabled.ToString()
                            }
                        }).ToArray ()
            };
            
            return Json (data);
            
        }
        
        
        //Create a new survey
        [HttpGet]
        public ActionResult Create ()
        {
            // A fresh, empty view model lets Create reuse the Edit partial.
            return PartialView ("Edit", new SurveyViewModel ());
        }
        
        [HttpPost]
        public ActionResult Create (string surveyName, string surveyText, string selectedQuestions, bool enabled)
        {
            {
                MinoZoDB context = HelpdeskDBContext.Context;
                
                Survey survey = new Survey ();
                
                survey.surveyName = surveyName;
                survey.surveyText = surveyText;
                survey.ID = 0;
                survey.enabled = enabled;
                
                // Example: " 3,7,,12 " trims to "3,7,,12" and splits to "3", "7", "" and "12".
                // Empty pieces are skipped, and a non-numeric piece makes int.Parse throw.
                string[] selectedQIds = selectedQuestions.Trim ().Split (new char[]{ ',' });
                foreach (string _selectedId in selectedQIds) {
                    if (_selectedId != "") {                    
                        SurveySurveyQuestions surveyQuestion = new SurveySurveyQuestions ();
                        surveyQuestion.surveyQuestion = context.surveyQuestions.Find (int.Parse (_selectedId));
                        surveyQuestion.survey = survey;

                        // The link collection is created only when the first link is added, so a
                        // survey posted with no ids gets none.
                        if(survey.surveySurveyQuestions == null) {
                            survey.surveySurveyQuestions = new List<SurveySurveyQuestions>();
                        }

                        survey.surveySurveyQuestions.Add(surveyQuestion);

                    }
                } 
                
                // Adding the survey also brings in the links reachable from it, so the single
                // SaveChanges inserts the survey and its links together.
                context.surveys.Add (survey);
                    
                context.SaveChanges ();
                
                return View ("Index");
            }
            
                      
        }
        
        //Edit an existing survey
        [HttpGet]
        public ActionResult Edit (int id)
        {
            return PartialView (new SurveyViewModel (id));
        }
        
        [HttpPost]
        public ActionResult Edit (int id, string surveyName, string surveyText, string selectedQuestions, bool enabled)
        {             
            MinoZoDB context = HelpdeskDBContext.Context;
            
            // An unknown id makes Find return null, so the next line throws.
            Survey survey = context.surveys.Find (id);
            
            survey.surveyName = surveyName;
            survey.surveyText = surveyText;
            survey.enabled = enabled;
                
            string[] selectedQIds = selectedQuestions.Trim ().Split (new char[]{ ',' });
            
            // Collects every listed id, so the removal step below can tell which links to keep.
            List<int> tempList = new List<int>();
            
            foreach (string _selectedId in selectedQIds) {
                if (_selectedId != "") {

                    int currId = int.Parse(_selectedId);
                    tempList.Add(currId);

                    // The database is checked for an existing link first, so an id already linked
                    // to this survey is not linked again.
                    SurveySurveyQuestions surveyQuestion = context.surveySurveyQuestions.FirstOrDefault (s => s.surveyQuestionId == currId && s.surveyId == id);
                    
                    if (surveyQuestion == null) {

                        surveyQuestion = new SurveySurveyQuestions ();
                        surveyQuestion.surveyQuestion = context.surveyQuestions.Find (currId);
                        surveyQuestion.survey = survey;

                        if(survey.surveySurveyQuestions == null) {
                            survey.surveySurveyQuestions = new List<SurveySurveyQuestions>();
                        }

                        survey.surveySurveyQuestions.Add(surveyQuestion);
                    } 
                }
            } 

            // Subtracts the listed ids from the ids currently linked. Example: linked 3, 7 and 12
            // with "3,12" posted leaves 7 to remove.
            List<int> removeIds = survey.surveySurveyQuestions.Select (o => o.surveyQuestionId).ToList ().Except (tempList.ToList ()).ToList ();
            foreach (int removeId in removeIds) {
                if (removeId > 0) {
                    // Each link is looked up again by survey and question id, and Remove marks it
                    // for deletion when SaveChanges runs.
                    SurveySurveyQuestions surveyQuestion = context.surveySurveyQuestions.FirstOrDefault (s => s.surveyId == id && s.surveyQuestionId == removeId);
                    context.surveySurveyQuestions.Remove (surveyQuestion);
                }
            } 
               
                   
            // Binds request values prefixed with "survey" onto the entity, and throws
            // InvalidOperationException if binding fails.
            UpdateModel (survey, "survey");           
                
            // The field changes, new links and deletions are all written by this one SaveChanges.
            context.SaveChanges ();
                      
            return View ("Index");
            
                      
        }
        
        [HttpPost]
        public JsonResult GetQuestions (int id)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            // Find returns null for an unknown id, and reading surveySurveyQuestions then throws.
            ICollection<SurveySurveyQuestions> _surveysurveyquestions = context.surveys.Find (id).surveySurveyQuestions;
            if (_surveysurveyquestions != null) {
                var results = new {
                    rows = (from s in _surveysurveyquestions.ToList ()
                            select new {
                                // Each cell holds the link's own id and the question text. These
                                // rows have no separate id, unlike GetData's rows.
                                cell = new string[] {
                                    s.ID.ToString (),
                                    s.surveyQuestion.questionText
                                }
                    }).ToArray ()
                };
                return Json (results);
            } else {
                // When the survey has no link collection, the response is a single question object
                // with ID 0 instead of a rows array, so the caller must handle both shapes.
                var results = new SurveyQuestions {
                    ID = 0,
                    questionText = null
                };
                return Json (results);
            }
        }
    }
}
