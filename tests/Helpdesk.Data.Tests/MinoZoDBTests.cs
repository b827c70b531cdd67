// Entity Framework on MariaDB: MinoZoDB through the MySql.Data.EntityFramework stand-in provider against the schema and
// seed rows of 003_MinoZo/src/App_Data (loaded by test.sh). Each test runs the query shapes the controllers write.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Web;
using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Concrete.Repository;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities.Issues;
using Helpdesk.Domain.Entities.Security;
using Xunit;

namespace Helpdesk.Data.Tests
{
    /// <summary>Three tickets of this run, told apart from other rows by a tag at the start of their summary.</summary>
    public sealed class TicketsFixture : IDisposable
    {
        public readonly string Tag = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly DateTime Day = new DateTime(2026, 1, 2, 10, 0, 0);

        public TicketsFixture()
        {
            Database.SetInitializer<MinoZoDB>(null);
            using (var db = new MinoZoDB())
            {
                db.issues.Add(Ticket(" printer jam", 2, 1, 1, 1, 2, 12.50m, 0, "paper", "toner"));
                db.issues.Add(Ticket(" Excel 100% crash", 3, 2, 2, 2, null, null, 1));
                db.issues.Add(Ticket(" mouse_broken", 1, 1, 2, 1, 2, 7.25m, 2, "cable"));
                db.Commit();
            }
        }

        public Issue Ticket(string summary, int category, int status, int priority, int type, int? tech, decimal? cost, int day, params string[] notes)
        {
            return new Issue
            {
                issueSummary = Tag + summary, categoryId = category, subCategoryId = category, clientId = 1, statusId = status,
                priorityId = priority, urgencyId = 1, impactId = 1, ticketTypeId = type, serviceTypeId = 1, identifiedBy = 1, createdBy = 1,
                assignedTo = tech, requestCost = cost, identifiedDate = Day.AddDays(day), createdOn = Day.AddDays(day),
                progress = notes.Select(n => new IssueProgress { progressComments = n, commentBy = 2, commentedOn = Day }).ToList()
            };
        }

        public void Dispose()
        {
            using (var db = new MinoZoDB())
            {
                foreach (var issue in db.issues.Include("progress").Where(i => i.issueSummary.StartsWith(Tag)).ToList())
                {
                    foreach (var note in issue.progress.ToList())
                        db.issueProgress.Remove(note);
                    db.issues.Remove(issue);
                }
                db.Commit();
            }
        }
    }

    public class MinoZoDBTests : IClassFixture<TicketsFixture>
    {
        private readonly TicketsFixture fx;

        public MinoZoDBTests(TicketsFixture fixture)
        {
            fx = fixture;
        }

        private IQueryable<Issue> Mine(MinoZoDB db)
        {
            string tag = fx.Tag;
            return db.issues.Where(i => i.issueSummary.StartsWith(tag));
        }

        [Fact]
        public void EveryDbSetReadsItsTable()
        {
            var failures = new List<string>();
            using (var db = new MinoZoDB())
            {
                foreach (var set in typeof(MinoZoDB).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                {
                    try
                    {
                        IEnumerator rows = ((IEnumerable)set.GetValue(db)).GetEnumerator();
                        rows.MoveNext();
                        ((IDisposable)rows).Dispose();
                    }
                    catch (Exception ex)
                    {
                        failures.Add(set.Name + ": " + ex.GetBaseException().Message);
                    }
                }
                Assert.Contains("admin", db.user.Include("roles").Single(u => u.userId == 1).roles.Select(r => r.roleName));
            }
            Assert.Empty(failures);
        }

        [Fact]
        public void InsertUpdateDeleteRoundTripWithIdentityKeys()
        {
            Guid cycle = Guid.NewGuid();
            byte[] file = { 0, 1, 127, 255 };
            int issueId, hoursId, assignId, userId;
            using (var db = new MinoZoDB())
            {
                Issue issue = fx.Ticket(" round trip", 2, 1, 1, 1, null, 1234.56m, 5, "first note");
                issue.attachments = new List<Attachment> { new Attachment { attachment = file, attachFilename = "log.bin" } };
                // Rows other tests may read meanwhile stay out of their way: hours inside the seeded ones, a disabled assignment.
                var hours = new WorkingHours { startTime = new TimeSpan(9, 30, 15), endTime = new TimeSpan(16, 45, 10) };
                var assign = new AutoAssign { categoryId = 1, assignmentType = new AssignmentType { codeDesc = fx.Tag }, maxTickets = 3, currentCycleId = cycle, isEnabled = false };
                var user = new CalvivelUser { userName = fx.Tag, clientId = 1, roles = new List<CalvivelRole> { db.role.Single(r => r.roleName == "client") } };
                db.issues.Add(issue);
                db.workingHours.Add(hours);
                db.autoAssign.Add(assign);
                db.user.Add(user);
                db.Commit();
                issueId = issue.ID;
                hoursId = hours.ID;
                assignId = assign.ID;
                userId = user.userId;
                Assert.True(issueId > 0 && hoursId > 0 && assignId > 0 && assign.assignmentTypeId > 0 && userId > 0);
                Assert.True(issue.progress.Single().ID > 0 && issue.attachments.Single().ID > 0);
            }
            using (var db = new MinoZoDB())
            {
                Issue issue = db.issues.Include("attachments").Include("progress").Single(i => i.ID == issueId);
                Assert.Equal(new object[] { 1234.56m, fx.Day.AddDays(5), "first note" }, new object[] { issue.requestCost, issue.identifiedDate, issue.progress.Single().progressComments });
                Assert.Equal(file, issue.attachments.Single().attachment);
                var limit = new TimeSpan(16, 0, 0);
                Assert.Equal(new TimeSpan(16, 45, 10), db.workingHours.Single(h => h.ID == hoursId && h.endTime > limit).endTime);
                Assert.Equal(assignId, db.autoAssign.Single(a => a.currentCycleId == cycle).ID);

                issue.statusId = 2;
                issue.requestCost = null;
                issue.modifiedOn = fx.Day.AddHours(30);
                db.workingHours.Find(hoursId).endTime = new TimeSpan(16, 0, 0);
                db.user.Include("roles").Single(u => u.userId == userId).roles.Add(db.role.Single(r => r.roleName == "manager"));
                db.Commit();
            }
            using (var db = new MinoZoDB())
            {
                Issue issue = db.issues.Include("attachments").Include("progress").Include("status").Single(i => i.ID == issueId);
                Assert.Equal(new object[] { "Closed", null, fx.Day.AddHours(30) }, new object[] { issue.status.codeDesc, issue.requestCost, issue.modifiedOn });
                Assert.Equal(new TimeSpan(16, 0, 0), db.workingHours.Find(hoursId).endTime);
                var user = db.user.Include("roles").Single(u => u.userId == userId);
                Assert.Equal(new[] { "client", "manager" }, user.roles.Select(r => r.roleName).OrderBy(n => n));

                db.user.Remove(user);
                db.attachments.Remove(issue.attachments.Single());
                db.issueProgress.Remove(issue.progress.Single());
                db.issues.Remove(issue);
                db.workingHours.Remove(db.workingHours.Find(hoursId));
                var assign = db.autoAssign.Include("assignmentType").Single(a => a.ID == assignId);
                db.assignmentType.Remove(assign.assignmentType);
                db.autoAssign.Remove(assign);
                db.Commit();
            }
            using (var db = new MinoZoDB())
            {
                Assert.Null(db.issues.Find(issueId));
                Assert.False(db.workingHours.Any(h => h.ID == hoursId) || db.autoAssign.Any(a => a.ID == assignId));
                Assert.Null(db.user.Find(userId));
                Assert.False(db.role.Any(r => r.users.Any(u => u.userId == userId)));
            }
        }

        [Fact]
        public void NavigationJoinsAndIncludes()
        {
            using (var db = new MinoZoDB())
            {
                // TicketController's list: every reference included, then the collection of notes.
                var tickets = Mine(db).Include("priority").Include("status").Include("category").Include("subCategory").Include("client")
                    .Include("progress").OrderBy(i => i.identifiedDate).ToList();
                Assert.Equal(new[] { "Printers/High/New", "Software/Low/Closed", "Hardware/Low/New" },
                    tickets.Select(i => i.category.codeDesc + "/" + i.priority.codeDesc + "/" + i.status.codeDesc));
                Assert.Equal(new[] { 2, 0, 1 }, tickets.Select(i => i.progress.Count));
                Assert.Equal("Hardware", tickets[0].subCategory.parentCategory.codeDesc);

                // IssueService.GetData: filter through a navigation.
                string tktType = "Incident";
                Assert.Equal(2, Mine(db).Where(i => i.ticketType.codeDesc.Contains(tktType)).Count(i => !i.status.codeDesc.Contains("Closed")));

                // AdminController: technicians and managers through the many-to-many roles, distinct.
                var users = db.user.Where(u => u.roles.Any(r => r.roleName.Contains("technician") || r.roleName.Contains("manager")))
                    .Select(u => new { userId = u.userId, userName = u.userName }).Distinct().ToList();
                Assert.Contains(users, u => u.userName == "tech");
                Assert.DoesNotContain(users, u => u.userName == "admin");
            }
        }

        [Fact]
        public void WhereWithStringFunctionsNullsAndParameters()
        {
            using (var db = new MinoZoDB())
            {
                string percent = "100% crash", underscore = "_broken", upper = "PRINTER", tail = "JAM";
                Assert.Single(Mine(db).Where(i => i.issueSummary.Contains(percent)));
                Assert.Single(Mine(db).Where(i => i.issueSummary.Contains("_broken")));
                Assert.Single(Mine(db).Where(i => i.issueSummary.EndsWith(underscore)));
                string wildcards = "r_j";
                Assert.Empty(Mine(db).Where(i => i.issueSummary.Contains("r_j") || i.issueSummary.Contains("Excel%crash") || i.issueSummary.Contains(wildcards)));
                Assert.Single(Mine(db).Where(i => i.issueSummary.ToLower().Contains(upper.ToLower()) && i.issueSummary.EndsWith(tail.ToLower())));
                Assert.Equal((fx.Tag + " excel 100% crash").ToLower(), Mine(db).Where(i => i.assignedTo == null).Select(i => i.issueSummary.ToLower()).Single());

                int? nobody = null;
                DateTime from = fx.Day.AddHours(12);
                decimal min = 10m;
                Assert.Equal(2, Mine(db).Count(i => i.requestCost != null && i.assignedTo != nobody));
                Assert.Equal(" mouse_broken", Mine(db).Where(i => i.identifiedDate > from && i.assignedTo == 2 && i.requestCost < min).Select(i => i.issueSummary.Substring(9)).Single());
            }
        }

        [Fact]
        public void OrderThenByDescendingAndPaging()
        {
            using (var db = new MinoZoDB())
            {
                var ordered = Mine(db).OrderBy(i => i.statusId).ThenByDescending(i => i.identifiedDate).Select(i => i.identifiedDate.Value.Day);
                Assert.Equal(new[] { 4, 2, 3 }, ordered.ToArray());
                int page = 2, rows = 2, pageIndex = page - 1;
                Assert.Equal(new[] { 3 }, ordered.Skip(pageIndex * rows).Take(rows).ToArray());
                Assert.Equal(new[] { 4 }, Mine(db).OrderByDescending(i => i.priorityId).ThenBy(i => i.identifiedDate).Skip(1).Take(1).Select(i => i.identifiedDate.Value.Day).ToArray());
            }
        }

        [Fact]
        public void CountAnySumAverageMax()
        {
            using (var db = new MinoZoDB())
            {
                string tag = fx.Tag;
                Assert.Equal(3, Mine(db).Count());
                Assert.True(Mine(db).Any(i => i.statusId == 2));
                Assert.False(Mine(db).Any(i => i.statusId == 99));
                Assert.Equal(19.75m, Mine(db).Sum(i => i.requestCost));
                Assert.Equal(9.875m, Mine(db).Average(i => i.requestCost));
                Assert.Equal(5.0 / 3, Mine(db).Average(i => i.priorityId), 6);
                Assert.Equal(fx.Day.AddDays(2), Mine(db).Max(i => i.identifiedDate));
                // The KB list's shape: a count over a navigation collection in a projection.
                var perCategory = db.categories.Where(c => c.ID <= 3).OrderBy(c => c.ID)
                    .Select(c => new { c.codeDesc, count = c.issues.Where(i => i.issueSummary.StartsWith(tag)).Count() }).ToList();
                Assert.Equal(new[] { 1, 1, 1 }, perCategory.Select(c => c.count));
            }
        }

        [Fact]
        public void GroupByWithAggregatesAndDistinct()
        {
            using (var db = new MinoZoDB())
            {
                var byStatus = Mine(db).GroupBy(i => i.status.codeDesc)
                    .Select(g => new { g.Key, count = g.Count(), cost = g.Sum(i => i.requestCost), last = g.Max(i => i.identifiedDate) })
                    .OrderBy(g => g.Key).ToList();
                Assert.Equal(new[] { "Closed:1::" + fx.Day.AddDays(1), "New:2:19.75:" + fx.Day.AddDays(2) },
                    byStatus.Select(g => g.Key + ":" + g.count + ":" + g.cost + ":" + g.last));
                Assert.Equal(new int?[] { null, 2 }, Mine(db).Select(i => i.assignedTo).Distinct().OrderBy(a => a).ToArray());
            }
        }

        [Fact]
        public void FirstFirstOrDefaultAndSingle()
        {
            using (var db = new MinoZoDB())
            {
                Assert.EndsWith("printer jam", Mine(db).OrderBy(i => i.identifiedDate).First().issueSummary);
                Assert.Null(Mine(db).FirstOrDefault(i => i.priorityId == 99));
                Assert.EndsWith("mouse_broken", Mine(db).Single(i => i.categoryId == 1).issueSummary);
                Assert.Throws<InvalidOperationException>(() => Mine(db).Single(i => i.statusId == 1));
                string username = "tech";
                Assert.Equal("technician", db.user.Include("roles").FirstOrDefault(u => u.userName == username).roles.Single().roleName);
            }
        }

        [Fact]
        public void RepositoryFactoryGivesMySqlRepository()
        {
            // The domain keeps one context per request: host it as Mono's ASP.NET host does, so that System.Web
            // reads the settings from Web.config (a copy of App.config) in the application's folder.
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            try
            {
                IRepository<Category> categories = new RepositoryFactory().GetRepository<Category>();
                Assert.IsType<MySqlRepositoryBase<Category>>(categories);
                Assert.Equal("Printers", categories.FindById(2).codeDesc);
                Assert.Contains(2, categories.Find(c => c.parentID == 1).Select(c => c.ID));

                var added = new Category { codeDesc = fx.Tag, parentID = 3 };
                categories.Add(added);
                new UnitOfWork(new DatabaseFactory()).Commit();
                Assert.True(added.ID > 0);
                categories.Delete(added);
                HelpdeskDBContext.Context.Commit();
                Assert.Empty(categories.FindAll().Where(c => c.codeDesc == fx.Tag));
            }
            finally
            {
                HelpdeskDBContext.Context.Dispose();
                HttpContext.Current = null;
            }
        }
    }
}
