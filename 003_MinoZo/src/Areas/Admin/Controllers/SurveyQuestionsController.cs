using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.WebUI.Models;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.ViewModels;
using System.Linq.Expressions;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    /// <summary>
    /// Class for controlling working with CSI questions
    /// </summary>
    [Authorize(Roles = "admin")]
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class SurveyQuestionsController : AdminController
    {
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Gets grid data to dispay on index page
        /// </summary>
        /// <param name="sidx"></param>
        /// <param name="sord"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="_search"></param>
        /// <param name="filters"></param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            var context = HelpdeskDBContext.Context;
            IQueryable<SurveyQuestions> surveyQuestions = context.surveyQuestions.AsQueryable();

            // Applying search filter
            surveyQuestions = surveyQuestions.SetWhereAndOrder(filters, _search, sidx, sord);

            // Apply pagination
            int pageIndex = page - 1;
            var dataCount = surveyQuestions.Count();
            var total = (int)Math.Ceiling((float)dataCount / (float)rows);
            surveyQuestions = surveyQuestions.Skip(pageIndex * rows).Take(rows);

            // Create an anonymous object for each surveyQuestion and project
            // as an array of strings, along with the item ID
            // See http://www.trirand.com/jqgridwiki/doku.php?id=
            // wiki:retrieving_data#grid.reader.cell
            var jsonData = new
            {
                total = total,
                page = page,
                records = dataCount,
                rows = (from p in surveyQuestions.ToList()
                        select new
                        {
                            id = p.ID,
                            cell = new string[] {
                                p.ID.ToString(),
                                p.questionText
                            }
                        }).ToArray()
            };

            return Json(jsonData);
        }

        // Action to create a new CSI question
        [HttpGet]
        public ActionResult Create()
        {
            // create view model
            SurveyQuestionViewModel viewModel = new SurveyQuestionViewModel();

            return PartialView("Edit", viewModel);
        }

        /// <summary>
        /// Creates a CSI question
        /// </summary>
        /// <param name="questionText"></param>
        /// <param name="selectedOptions"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Create(string questionText, string selectedOptions)
        {
            var context = HelpdeskDBContext.Context;

            // create new CSI question
            SurveyQuestions newSurveyQuestion = new SurveyQuestions()
            {
                questionText = questionText,
                ID = 0
            };

            // populate CSI question options
            string[] sel = (selectedOptions ?? "").Trim().Split(',');
            foreach (var s in sel)
            {
                if (s != "")
                {
                    SurveyQuestionOptions q = new SurveyQuestionOptions();
                    q.surveyOption = context.surveyOptions.Find(int.Parse(s));
                    q.surveyQuestion = newSurveyQuestion;
                    if (newSurveyQuestion.surveyQuestionOptions == null)
                    {
                        newSurveyQuestion.surveyQuestionOptions = new List<SurveyQuestionOptions>();
                    }
                    newSurveyQuestion.surveyQuestionOptions.Add(q);
                }

            }

            // add the new CSI Question
            context.surveyQuestions.Add(newSurveyQuestion);

            // Persist changes to DB
            context.SaveChanges();

            return View("Index");
        }

        /// <summary>
        /// Action for editing a CSI question
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Edit(int id)
        {
            // create view model
            SurveyQuestionViewModel viewModel = new SurveyQuestionViewModel(id);

            return PartialView(viewModel);
        }

        /// <summary>
        /// Action for editing a CSI question
        /// </summary>
        /// <param name="id"></param>
        /// <param name="questionText"></param>
        /// <param name="selectedOptions"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Edit(int id, string questionText, string selectedOptions)
        {
            // update question text
            var context = HelpdeskDBContext.Context;
            SurveyQuestions SurveyQuestion = context.surveyQuestions.Find(id);
            SurveyQuestion.questionText = questionText;

            string[] sel = (selectedOptions ?? "").Trim().Split(',');

            List<int> currentOptions = new List<int>();
            // UPDATE
            foreach (var q in sel)
            {
                if (q != "")
                {
                    // update or save a CSI question option
                    int currId = int.Parse(q);
                    currentOptions.Add(currId);
                    var op = context.surveyQuestionOptions
                                .FirstOrDefault(s => s.surveyOptionsId == currId && s.surveyQuestionId == id);

                    // CSI question option does not exist yet
                    if (op == null)
                    {
                        op = new SurveyQuestionOptions();
                        op.surveyOption = context.surveyOptions.Find(currId);
                        op.surveyQuestion = SurveyQuestion;
                        if (SurveyQuestion.surveyQuestionOptions == null)
                        {
                            SurveyQuestion.surveyQuestionOptions = new List<SurveyQuestionOptions>();
                        }
                        SurveyQuestion.surveyQuestionOptions.Add(op);
                    }
                }
            }

            // remove all the options that are not present in currentOptions
            var removeOptionIds = SurveyQuestion.surveyQuestionOptions
                    .Select(o => o.surveyOptionsId)
                    .Except(currentOptions.ToList()).ToList();
            foreach (var removeId in removeOptionIds)
            {
                if (removeId > 0)
                {
                    var removeOption = context.surveyQuestionOptions
                                .FirstOrDefault(s => s.surveyQuestionId == id && s.surveyOptionsId == removeId);
                    context.surveyQuestionOptions.Remove(removeOption);
                }
            }
            // save new data
            TryUpdateModel(SurveyQuestion, "surveyQuestion");
            context.SaveChanges();

            return View("Index");

        }


        /// <summary>
        /// Gets the CSI question options
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult GetOptions(int id)
        {
            var context = HelpdeskDBContext.Context;
            var dbQuestion = context.surveyQuestions.Find(id);
            ICollection<SurveyQuestionOptions> options = dbQuestion.surveyQuestionOptions;
            if (options != null)
            {
                var jsonData = new
                {
                    rows = (from s in options.ToList()
                            select new
                            {
                                cell = new string[] {
                                    s.ID.ToString(),
                                    s.surveyOption.optionText
                                }
                            }).ToArray()
                };

                return Json(jsonData);
            }

            var emptyData = new
            {
                rows = new SurveyOptions() { ID = 0, optionText = null }
            };

            return Json(emptyData);
        }
    }
}
