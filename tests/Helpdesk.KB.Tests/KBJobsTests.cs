// The knowledge base, forums, FAQ and feedback jobs over HTTP against the app as start.sh starts it (WebApp),
// each on rows the test creates (named with a unique tag), checked in the pages and in the database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Helpdesk.WebUI.Http.Tests;
using Xunit;

namespace Helpdesk.KB.Tests
{
    /// <summary>
    /// One browser with its own cookies and no automatic redirects, signed in as user (password user + "123") unless null.
    /// Each GET carries a fresh "nd" value, as jQuery's cache buster does, so no page cached for another request is served.
    /// </summary>
    public sealed class Web : Browser
    {
        public Web(string user = null) : base(true)
        {
            WebApp.EnsureStarted();
            if (user != null)
                Assert.Equal(HttpStatusCode.Found, Post("Account/Login", "userName", user, "password", user + "123").StatusCode);
        }

        /// <summary>The page at path, after the redirects it answers with; it must be 200.</summary>
        public string Page(string path)
        {
            HttpResponseMessage r = Get(path);
            for (int i = 0; i < 5 && (int)r.StatusCode / 100 == 3; i++) r = Get(Location(r));
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            return Text(r);
        }

        public HttpResponseMessage Multipart(string path, string fileField, string fileName, byte[] file, params string[] nameValues)
        {
            var content = new MultipartFormDataContent();
            for (int i = 0; i + 1 < nameValues.Length; i += 2) content.Add(new StringContent(nameValues[i + 1]), nameValues[i]);
            var data = new ByteArrayContent(file);
            data.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(fileName.EndsWith(".png") ? "image/png" : "text/plain");
            content.Add(data, fileField, fileName);
            return client.PostAsync(path, content).Result;
        }

        public static new string Location(HttpResponseMessage r)
        {
            Assert.True(r.Headers.Location != null, "expected a redirect, got " + (int)r.StatusCode + " from " + r.RequestMessage.RequestUri);
            return new Uri(WebApp.Root, r.Headers.Location).PathAndQuery;
        }
    }

    public class KBJobsTests
    {
        private readonly string tag = "K" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private static readonly byte[] NoteBytes = Encoding.ASCII.GetBytes("note of the article");

        private static int Article(string title, int category, int subCategory, bool endUser, string details = "text")
        {
            return AppDatabase.Insert("INSERT INTO t_knowledgebase (title, details, category_id, subCategory_id, admin_kb, end_user_kb, approved, created_on, " +
                "created_by_ID, number_of_views, rating, total_raters, average_rating) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1, NOW(), 2, 0, 0, 0, 0)",
                title, details, category, subCategory, !endUser, endUser);
        }

        private static T Value<T>(string sql, params object[] args)
        {
            return (T)Convert.ChangeType(AppDatabase.Scalar(sql, args), typeof(T));
        }

        private static int Count(string html, string pattern) { return Regex.Matches(html, pattern).Count; }

        /// <summary>The article count shown after the link to a category.</summary>
        private static string Shown(string html, string linkText)
        {
            Match m = Regex.Match(html, Regex.Escape(linkText) + @"</a> \((\d+)\)");
            return m.Success ? m.Groups[1].Value : "none";
        }

        [Fact]
        public void BrowsingByCategoryListAndSearchShowsOnlyEndUserArticlesToAnonymousUsersAndClients()
        {
            int cat = AppDatabase.Insert("INSERT INTO lt_category (code_desc, parent_id) VALUES (@p0, NULL)", tag + " top");
            int sub = AppDatabase.Insert("INSERT INTO lt_category (code_desc, parent_id) VALUES (@p0, @p1)", tag + " sub", cat);
            Article(tag + " staff only", cat, sub, false);
            for (int i = 0; i < 11; i++) Article(tag + " public " + i, cat, sub, true);

            using (var anonymous = new Web())
            using (var client = new Web("client"))
            using (var tech = new Web("tech"))
            {
                // the counts of a category and of its sub-category: end-user articles only, unless staff
                foreach (Web reader in new[] { anonymous, client })
                {
                    string index = reader.Page("KB");
                    Assert.Equal("11", Shown(index, tag + " top"));
                    Assert.Equal("11", Shown(index, tag + " sub"));
                }
                Assert.Equal("12", Shown(tech.Page("KB"), tag + " top"));

                string list = anonymous.Page("KB/KnowledgeBase/List/" + cat + "/" + sub + "/any-title");
                Assert.Contains(tag + " public 10", list);
                Assert.DoesNotContain(tag + " staff only", list);
                Assert.Contains(tag + " staff only", tech.Page("KB/KnowledgeBase/List/" + cat + "/0/" + tag.ToLower() + "-top"));

                // search pages by 10, newest first
                string first = client.Page("KB/KnowledgeBase/SearchKB?searchText=" + tag + "&categories=" + cat);
                Assert.Contains("11 article(s)", first);
                Assert.Equal(10, Count(first, "/KB/KnowledgeBase/Article/"));
                Assert.Contains("page=1", first);
                string second = client.Page("KB/KnowledgeBase/SearchKB?searchText=" + tag + "&categories=" + cat + "&page=1");
                Assert.Equal(1, Count(second, "/KB/KnowledgeBase/Article/"));
                Assert.DoesNotContain(tag + " staff only", first + second);
                Assert.Contains("12 article(s)", tech.Page("KB/KnowledgeBase/SearchKB?searchText=" + tag));

                // a page cached for staff is not served to others
                string same = "KB/KnowledgeBase/SearchKB?searchText=" + tag + "&nd=" + tag;
                Assert.Contains("12 article(s)", Browser.Text(tech.Get(same, false)));
                Assert.Contains("11 article(s)", Browser.Text(anonymous.Get(same, false)));
            }
        }

        [Fact]
        public void ReadingAnArticleCountsTheViewRatesOnceAndServesItsAttachmentAndPdf()
        {
            int id = Article(tag + " printer jam", 1, 2, true, "<p>Open tray 2</p><p>The img on the display shows the tray's height.</p>");
            int attachment = AppDatabase.Insert("INSERT INTO t_attachments (knowledge_base_id, attachment, attach_filename, attach_mimetype) " +
                "VALUES (@p0, @p1, 'note.txt', 'text/plain')", id, NoteBytes);

            using (var reader = new Web())
            {
                HttpResponseMessage moved = reader.Get("KB/KnowledgeBase/Details/" + id);
                Assert.Equal(HttpStatusCode.MovedPermanently, moved.StatusCode);
                Assert.Equal("/KB/KnowledgeBase/Article/" + id + "/" + tag.ToLower() + "-printer-jam", Web.Location(moved));

                string page = reader.Page(Web.Location(moved));
                Assert.Contains("<p>Open tray 2</p>", page);
                Assert.Contains("/KB/KnowledgeBase/GetAttachment/" + attachment, page);
                Assert.Contains("/KB/KnowledgeBase/PrintKB/" + id, page);

                reader.Post("KB/KnowledgeBase/UpdateNumberViews/" + id);
                Assert.Equal(1, Value<int>("SELECT number_of_views FROM t_knowledgebase WHERE ID = @p0", id));

                Assert.Contains("\"isAdded\":true", Browser.Text(reader.Post("KB/KnowledgeBase/Rate/" + id, "score", "4")));
                Assert.Contains("\"isAdded\":false", Browser.Text(reader.Post("KB/KnowledgeBase/Rate/" + id, "score", "1")));
                Assert.Equal("4/1", Value<string>("SELECT CONCAT(rating, '/', total_raters) FROM t_knowledgebase WHERE ID = @p0", id));

                HttpResponseMessage file = reader.Get("KB/KnowledgeBase/GetAttachment/" + attachment);
                Assert.Equal(NoteBytes, file.Content.ReadAsByteArrayAsync().Result);
                Assert.Equal("note.txt", file.Content.Headers.ContentDisposition.FileName);

                HttpResponseMessage pdf = reader.Get("KB/KnowledgeBase/PrintKB/" + id);
                Assert.Equal("application/pdf", pdf.Content.Headers.ContentType.MediaType);
                Assert.StartsWith("%PDF", Browser.Text(pdf));
            }

            // a staff-only article is not there for visitors and clients, whatever is asked of it; staff read it
            int staff = Article(tag + " admin console", 1, 2, false);
            int staffNote = AppDatabase.Insert("INSERT INTO t_attachments (knowledge_base_id, attachment, attach_filename, attach_mimetype) " +
                "VALUES (@p0, @p1, 'note.txt', 'text/plain')", staff, NoteBytes);
            using (var anonymous = new Web())
            using (var client = new Web("client"))
            using (var tech = new Web("tech"))
            {
                foreach (Web reader in new[] { anonymous, client })
                    foreach (string path in new[] { "Details/" + staff, "GetAttachment/" + staffNote, "PrintKB/" + staff })
                        Assert.Equal(HttpStatusCode.NotFound, reader.Get("KB/KnowledgeBase/" + path).StatusCode);
                Assert.Contains(tag + " admin console", tech.Page("KB/KnowledgeBase/Details/" + staff));
                Assert.Equal(NoteBytes, tech.Get("KB/KnowledgeBase/GetAttachment/" + staffNote).Content.ReadAsByteArrayAsync().Result);
            }
        }

        [Fact]
        public void StaffWriteAndEditArticlesWithAttachmentsAndUploadMedia()
        {
            string title = tag + " VPN drops";
            using (var tech = new Web("tech"))
            using (var manager = new Web("manager"))
            using (var client = new Web("client"))
            {
                Assert.Contains("name=\"kb.title\"", tech.Page("KB/KnowledgeBase/Create"));
                string[] fields = { "kb.categoryId", "6", "kb.subCategoryId", "7", "kb.adminKB", "false", "kb.endUserKB", "true", "kb.keywords", "vpn" };
                HttpResponseMessage created = tech.Multipart("KB/KnowledgeBase/Create", "attachment1", "a.txt", NoteBytes,
                    fields.Concat(new[] { "kb.title", title, "kb.details", "<p>See <A href=\"http://vpn\">this</A></p>" }).ToArray());
                Assert.Equal("/KB/KnowledgeBase", Web.Location(created));
                int id = Value<int>("SELECT ID FROM t_knowledgebase WHERE title = @p0 AND created_by_ID = 2", title);
                string again = Browser.Text(tech.Multipart("KB/KnowledgeBase/Create", "attachment1", "a.txt", NoteBytes, fields));
                Assert.Contains("Please enter the title for this KB article", again);
                Assert.Contains("Log off", again);
                Assert.Contains("<A target='_blank' href=", Value<string>("SELECT details FROM t_knowledgebase WHERE ID = @p0", id));

                Assert.Contains(title, manager.Page("KB/KnowledgeBase/Edit/" + id));
                string untitled = Browser.Text(manager.Multipart("KB/KnowledgeBase/Edit/" + id, "attachment1", "b.txt", NoteBytes,
                    fields.Concat(new[] { "kb.title", "", "kb.details", "<p>Reconnect</p>" }).ToArray()));
                Assert.Contains("Please enter the title for this KB article", untitled);
                Assert.Equal(title, Value<string>("SELECT title FROM t_knowledgebase WHERE ID = @p0", id));
                HttpResponseMessage edited = manager.Multipart("KB/KnowledgeBase/Edit/" + id, "attachment1", "b.txt", NoteBytes,
                    fields.Concat(new[] { "kb.title", title + " again", "kb.details", "<p>Reconnect</p>" }).ToArray());
                Assert.StartsWith("/KB/KnowledgeBase/Article/" + id + "/", Web.Location(edited));
                Assert.Equal(3, Value<int>("SELECT modified_by_ID FROM t_knowledgebase WHERE ID = @p0 AND title = @p1", id, title + " again"));
                Assert.Equal(2, Value<int>("SELECT COUNT(*) FROM t_attachments WHERE knowledge_base_id = @p0", id));

                int first = Value<int>("SELECT MIN(ID) FROM t_attachments WHERE knowledge_base_id = @p0", id);
                Assert.StartsWith("/Account/Login", Web.Location(client.Post("KB/KnowledgeBase/DeleteAttachment", "id", first.ToString())));
                Assert.Contains("Attachment deleted", Browser.Text(manager.Post("KB/KnowledgeBase/DeleteAttachment", "id", first.ToString())));
                Assert.Equal("b.txt", Value<string>("SELECT GROUP_CONCAT(attach_filename) FROM t_attachments WHERE knowledge_base_id = @p0", id));

                Assert.StartsWith("/Account/Login", Web.Location(client.Multipart("KB/KnowledgeBase/Create", "attachment1", "c.txt", NoteBytes,
                    fields.Concat(new[] { "kb.title", tag + " by a client", "kb.details", "x" }).ToArray())));
                Assert.Equal(0, Value<int>("SELECT COUNT(*) FROM t_knowledgebase WHERE title = @p0", tag + " by a client"));

                // the editor's media browser, for staff only
                byte[] png = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
                using (var anonymous = new Web())
                    Assert.StartsWith("/Account/Login", Web.Location(anonymous.Multipart("KB/KnowledgeBase/SaveMedia", "FileBrowser", tag + "anonymous.png", png)));
                Assert.Equal(0, Value<int>("SELECT COUNT(*) FROM t_media WHERE file_name = @p0", tag + "anonymous.png"));
                Func<string, string> upload = name => Browser.Text(tech.Multipart("KB/KnowledgeBase/SaveMedia?rand=" + Guid.NewGuid(), "FileBrowser", name, png));
                string saved = upload(tag + ".png"), second = upload(tag + "b.png");
                string media = Regex.Match(saved, "\"id\":(\\d+)").Groups[1].Value;
                Assert.Contains("\"name\":\"" + tag + ".png\"", saved);
                Assert.Contains("\"name\":\"" + tag + "b.png\"", second);
                string browser = tech.Page("KB/KnowledgeBase/GetFileBrowser");
                Assert.Contains("/KB/KnowledgeBase/GetMedia/" + media, browser);
                Assert.Contains("/KB/KnowledgeBase/GetMedia/" + Regex.Match(second, "\"id\":(\\d+)").Groups[1].Value, browser);
                HttpResponseMessage fetched = tech.Get("KB/KnowledgeBase/GetMedia/" + media + "/" + tag + ".png");
                Assert.Equal("image/png", fetched.Content.Headers.ContentType.MediaType);
                Assert.Equal(png, fetched.Content.ReadAsByteArrayAsync().Result);
            }
        }

        [Fact]
        public void ForumQuestionIsAskedReadRepliedToByMailAndAnswered()
        {
            string forum = tag + " forum", title = tag + " how to reset";
            int cat = AppDatabase.Insert("INSERT INTO lt_forum_category (forum_name, forum_desc) VALUES (@p0, 'forum of a test')", forum);
            for (int i = 0; i < 10; i++)
                AppDatabase.Insert("INSERT INTO t_forum_thread (category_id, authorid, title, body, created_on, num_views, is_email_response, is_answered, " +
                    "is_duplicate) VALUES (@p0, 3, @p1, 'old', '2020-01-01' + INTERVAL @p2 DAY, 0, 0, 0, 0)", cat, tag + " old " + i, i);
            DateTime start = DateTime.Now.AddSeconds(-2);

            using (var anonymous = new Web())
            using (var client = new Web("client"))
            using (var tech = new Web("tech"))
            {
                Assert.Contains(forum, anonymous.Page("Forums"));
                Assert.Contains("name=\"title\"", client.Page("Forums/Main/Create/" + cat));
                HttpResponseMessage asked = client.Post("Forums/Main/Create", "categoryId", cat.ToString(), "title", title,
                    "body", "<p>My <b>password</b> expired</p>", "tags", "password", "isEmailReponses", "true", "isEmailReponses", "false");
                Assert.StartsWith("/Forums/Main/Edit/", Web.Location(asked));
                int id = Value<int>("SELECT ID FROM t_forum_thread WHERE title = @p0 AND authorid = 4", title);
                Assert.Equal("/Forums/Main/Edit/" + id, Web.Location(asked));

                // a question without a title is asked again
                HttpResponseMessage refused = client.Post("Forums/Main/Create", "categoryId", cat.ToString(), "title", "", "body", tag + " no title");
                Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
                Assert.Contains("Please enter the title for this forum thread", Browser.Text(refused));

                HttpResponseMessage moved = anonymous.Get("Forums/Main/Details/" + id);
                Assert.Equal("/Forums/Main/Details/" + id + "/" + tag.ToLower() + "-how-to-reset", Web.Location(moved));
                Assert.Contains("<p>My <b>password</b> expired</p>", anonymous.Page(Web.Location(moved)));
                Assert.Equal(1, Value<int>("SELECT num_views FROM t_forum_thread WHERE ID = @p0", id));

                Assert.Equal("/Forums/Main/Edit/" + id, Web.Location(tech.Post("Forums/Main/Edit/" + id, "message.msgBody", "<p>Use the reset link</p>")));
                int message = Value<int>("SELECT ID FROM t_forum_message WHERE thread_id = @p0 AND authorid = 2", id);
                Assert.Contains(WebApp.MailFiles().Where(f => File.GetLastWriteTime(f) >= start).Select(File.ReadAllText),
                    mail => mail.Contains("To: client@minozo.local") && mail.Contains("Reply To Thread - " + title));

                // the author marks a reply as the answer with the page's form; nobody else does, nor does a link
                string answer = "Forums/Main/SetAsAnswer?threadId=" + id + "&messageId=" + message;
                Func<string, string> token = page => Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
                Assert.Equal(HttpStatusCode.NotFound, tech.Post(answer, "__RequestVerificationToken", token(tech.Page("Incidents/Ticket"))).StatusCode);
                tech.Get(answer);
                client.Get(answer);
                Assert.Equal("0/0", Value<string>("SELECT CONCAT(t.is_answered, '/', m.is_answer) FROM t_forum_thread t " +
                    "JOIN t_forum_message m ON m.thread_id = t.ID WHERE m.ID = @p0", message));
                string thread = client.Page("Forums/Main/Edit/" + id + "/x");
                Assert.Contains("action=\"/" + answer.Replace("&", "&amp;") + "\"", thread);
                Assert.Equal("/Forums/Main/Edit/" + id, Web.Location(client.Post(answer, "__RequestVerificationToken", token(thread))));
                Assert.Equal("1/1", Value<string>("SELECT CONCAT(t.is_answered, '/', m.is_answer) FROM t_forum_thread t " +
                    "JOIN t_forum_message m ON m.thread_id = t.ID WHERE m.ID = @p0", message));

                // lists: the latest five threads of all forums, the forum's threads by 10 newest first, search, my questions
                Assert.Contains(title, anonymous.Page("Forums/Main/LatestForumThreads"));
                string page0 = anonymous.Page("Forums/Main/Get-Forum-Threads/" + cat + "/x");
                MatchCollection threads = Regex.Matches(page0, "/Forums/Main/Details/(\\d+)/");
                Assert.Equal(10, threads.Count);
                Assert.Equal(id.ToString(), threads[0].Groups[1].Value);
                string page1 = anonymous.Page("Forums/Main/Get-Forum-Threads/" + cat + "/" + tag.ToLower() + "-forum/1");
                Assert.Equal(1, Count(page1, "/Forums/Main/Details/"));
                Assert.Contains(tag + " old 0", page1);
                Assert.Contains(title, anonymous.Page("Forums/Main/Search?searchStr=" + tag + "+how&id=" + cat));
                Assert.Contains(title, client.Page("Forums/Main/MyQuestions"));
                Assert.DoesNotContain(title, tech.Page("Forums/Main/MyQuestions"));
            }
        }

        [Fact]
        public void FaqQuestionsAreWrittenByStaffAndReadByAll()
        {
            string category = tag + " accounts";
            int cat = AppDatabase.Insert("INSERT INTO t_faq_category (category_desc) VALUES (@p0)", category);
            using (var anonymous = new Web())
            using (var client = new Web("client"))
            using (var tech = new Web("tech"))
            using (var manager = new Web("manager"))
            {
                Assert.StartsWith("/Account/Login", Web.Location(client.Get("FAQ/Main/Create")));
                Assert.Contains(category, tech.Page("FAQ/Main/Create"));
                Assert.Equal("/FAQ", Web.Location(tech.Post("FAQ/Main/Create", "categoryCode", cat.ToString(), "question", tag + " log in?", "answer", "Name")));
                int id = Value<int>("SELECT ID FROM t_faq_category_question WHERE category_id = @p0", cat);

                Assert.Contains(tag + " log in?", manager.Page("FAQ/Main/Edit/" + id));
                Assert.Contains("The Answer field is required.", Browser.Text(manager.Post("FAQ/Main/Edit/" + id, "categoryCode", cat.ToString(), "question", tag + " sign in?", "answer", "")));
                Assert.Equal("Name", Value<string>("SELECT answer FROM t_faq_category_question WHERE ID = @p0", id));
                Assert.Equal("/FAQ", Web.Location(manager.Post("FAQ/Main/Edit/" + id, "categoryCode", cat.ToString(),
                    "question", tag + " sign in?", "answer", "With your name and password")));

                string faq = anonymous.Page("FAQ");
                Assert.Contains(category, faq);
                Assert.Contains(tag + " sign in?", faq);
                Assert.Contains("With your name and password", faq);
            }
        }

        [Fact]
        public void SurveyFromTheClosingMailIsAnsweredAndThanked()
        {
            using (var anonymous = new Web())
            using (var client = new Web("client"))
            {
                Assert.StartsWith("/Account/Login", Web.Location(anonymous.Get("Feedback/UserFeedback/Create")));
                string form = client.Page("Feedback/UserFeedback/Create");
                var post = new List<string>();
                foreach (Match m in Regex.Matches(form, "name=\"([^\"]+)\" type=\"hidden\" value=\"([^\"]*)\""))
                    post.AddRange(new[] { m.Groups[1].Value, m.Groups[2].Value });
                foreach (Match m in Regex.Matches(form, "type=\"radio\" name=\"([^\"]+)\" value=\"([^\"]*)\""))
                    if (!post.Contains(m.Groups[1].Value)) post.AddRange(new[] { m.Groups[1].Value, m.Groups[2].Value });
                var boxes = Regex.Matches(form, "type=\"checkbox\" name=\"([^\"]+)\" value=\"([^\"]*)\"").Cast<Match>().Take(2).ToList();
                foreach (Match m in boxes) post.AddRange(new[] { m.Groups[1].Value, m.Groups[2].Value });
                foreach (Match m in Regex.Matches(form, "<textarea name=\"([^\"]+)\"")) post.AddRange(new[] { m.Groups[1].Value, tag });

                // the answers are the signed-in client's, whatever user the form names
                post[post.IndexOf("userSurvey.userId") + 1] = "1";
                HttpResponseMessage sent = client.Post("Feedback/UserFeedback/Create", post.ToArray());
                Assert.Equal("/Feedback/UserFeedback/FeedbackComplete", Web.Location(sent));
                Assert.Contains("Thank you", client.Page(Web.Location(sent)));

                int feedback = Value<int>("SELECT feedback_id FROM t_user_feedback_answers WHERE answer = @p0", tag);
                Assert.Equal(4, Value<int>("SELECT submitted_by_user_id FROM t_user_feedback WHERE ID = @p0", feedback));
                Assert.Equal(Count(form, "\\]\\.ID\""), Value<int>("SELECT COUNT(*) FROM t_user_feedback_answers WHERE feedback_id = @p0", feedback));
                Assert.Equal(string.Join(",", boxes.Select(b => b.Groups[2].Value)),
                    Value<string>("SELECT answer FROM t_user_feedback_answers WHERE feedback_id = @p0 AND answer LIKE '%,%'", feedback));

                // with no survey open there is nothing to answer
                string open = Value<string>("SELECT GROUP_CONCAT(ID) FROM lt_survey WHERE enabled");
                AppDatabase.Insert("UPDATE lt_survey SET enabled = 0");
                try { Assert.Contains("No survey is open", client.Page("Feedback/UserFeedback/Create")); }
                finally { AppDatabase.Insert("UPDATE lt_survey SET enabled = 1 WHERE FIND_IN_SET(ID, @p0)", open); }
            }
        }
    }
}
