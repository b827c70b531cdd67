/*
 * Turns helpdesk records into downloadable documents held in memory streams. A single issue or
 * knowledge-base article becomes a PDF: placeholder tokens in an HTML template file are filled in,
 * the HTML is parsed into iTextSharp elements, and stored attachments are embedded. Report data
 * becomes either a PDF table, optionally followed by a chart, or UTF-8 comma-separated text; the
 * choice depends on whether the report-type string contains "PDF". The generic methods dispatch on
 * the simple runtime name of T to typed overloads, and these use the column captions as keys to
 * pick fields. Header cells read the font field, which only setFont assigns.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI.DataVisualization.Charting;
using iTextSharp.text.html.simpleparser;
using Helpdesk.WebUI.Areas.Reports.Models;
using Helpdesk.WebUI.Models;
using Helpdesk.Domain.Entities.Issues;
using Helpdesk.Domain.Entities.KB;

namespace Helpdesk.WebUI.Areas.Incidents.ControllerHelper
{
    /// <summary>
    /// Holds one piece of state, the header font family, so a single instance carries the setFont
    /// choice into every later addTableHeaders call on it.
    /// </summary>
    public class PrintHelper
    {
        /// <summary>
        /// The quote and comma constants frame CSV fields. Every quoted field is written as quote,
        /// escaped text, quote and comma, so each CSV line ends with a trailing comma before its
        /// newline.
        /// </summary>
        private const string quote = "\"";
        private const string comma = ",";
        /// <summary>
        /// Font family name for table header cells. It stays null until setFont runs, and no method
        /// in this class calls setFont itself.
        /// </summary>
        string font;

        /// <summary>
        /// The text of a quoted CSV field: its quotes doubled.
        /// </summary>
        private static string csv(object value)
        {
            // A null value returns null, which StringBuilder.Append ignores, so a missing value
            // becomes an empty quoted field. Example: He said "hi" becomes He said ""hi"", which a
            // spreadsheet reads back as the original text.
            return value == null ? null : value.ToString().Replace(quote, quote + quote);
        }

        /// <summary>
        /// Builds the PDF for one issue. It reads the HTML template at fileName, replaces each
        /// bracketed token with issue data, adds the parsed elements to the document, embeds each
        /// attachment's bytes, and closes the document. The stream returned is the one the writer
        /// wrote into.
        /// </summary>
        public MemoryStream printIssue(Issue issue,string fileName,string logo) {
            // A4 page with 50-point left and right margins and 25-point top and bottom margins.
            Document document = new Document(PageSize.A4, 50, 50, 25, 25);
            MemoryStream output = new MemoryStream();
            // The writer binds the document to the memory stream. It must exist before Open so
            // that content and page events go through it.
            PdfWriter writer = PdfWriter.GetInstance(document, output);
            TwoColumnHeaderFooter PageEventHandler = new TwoColumnHeaderFooter();

            // The header/footer handler is attached and configured before document.Open, so it is
            // already in place when the first page starts.
            writer.PageEvent = PageEventHandler;
            PageEventHandler.HeaderFont = iTextSharp.text.FontFactory.GetFont("Courier-Bold", 10, iTextSharp.text.Font.BOLD);
            PageEventHandler.logoFileName = logo;
            document.Open();
            // The template is read from disk on every call, so edits to the file show up in the
            // next print without a restart.
            string htmlBody = System.IO.File.ReadAllText(fileName);
            StringBuilder progressDescSB = new StringBuilder();
            // Progress comments are sorted oldest first by commentedOn. Each contributes "Comment
            // Added By : name on date", then a break, the comment text and another break. The
            // AppendLine newlines are ignored by the HTML parser, so the <br/> tags are what
            // separate the entries visually.
            foreach (IssueProgress issueProgress in issue.progress.OrderBy(p => p.commentedOn))
            {
                progressDescSB.Append("Comment Added By : ").Append(issueProgress.commentByUsername).Append(" on ").AppendLine(issueProgress.commentedOn.ToString())
                .Append("<br/>").Append(issueProgress.progressComments).AppendLine("<br/>");
            }
            
            // Replacements run one after another over the whole string, so a value inserted by an
            // earlier step that happens to contain a later token, such as a summary holding
            // [DATE], is replaced as well.
            htmlBody = htmlBody.Replace("[IMAGESRC]", logo);
            htmlBody = htmlBody.Replace("[ISSUEID]", issue.ID.ToString());
            htmlBody = htmlBody.Replace("[REQUESTOR]", issue.identifiedByUser.userName);
            htmlBody = htmlBody.Replace("[REQUESTEDDATE]", issue.identifiedDate.ToString());
            htmlBody = htmlBody.Replace("[CLIENTDESC]", issue.client.clientName);
            // When the issue has no project, ?. yields null, and String.Replace with a null
            // replacement removes the token. The same applies to every optional value below that
            // resolves to null.
            htmlBody = htmlBody.Replace("[PROJECTDESC]", issue.project?.projectName);
            // status, priority, urgency, impact, serviceType, category, client and
            // identifiedByUser are dereferenced without null checks, so these related records must
            // be loaded before the call.
            htmlBody = htmlBody.Replace("[STATUSDESC]", issue.status.codeDesc);
            htmlBody = htmlBody.Replace("[PRIORITYDESC]", issue.priority.codeDesc);
            htmlBody = htmlBody.Replace("[URGENCYDESC]", issue.urgency.codeDesc);
            htmlBody = htmlBody.Replace("[IMPACTDESC]", issue.impact.codeDesc);
            htmlBody = htmlBody.Replace("[SERVICETYPEDESC]", issue.serviceType.codeDesc);
            htmlBody = htmlBody.Replace("[CATEGORYDESC]", issue.category.codeDesc);
            htmlBody = htmlBody.Replace("[SUBCATEGORYDESC]", issue.subCategory?.codeDesc);
            htmlBody = htmlBody.Replace("[SUMMARY]", issue.issueSummary);
            htmlBody = htmlBody.Replace("[DESCRIPTION]", issue.issueDesc);
            htmlBody = htmlBody.Replace("[TARGETRESOLUTIONDATE]", issue.targetResolutionDate.ToString());
            // Nullable dates are formatted only when present; otherwise the token is removed.
            // Formatting follows the current thread culture.
            htmlBody = htmlBody.Replace("[FIRSTRESPONSETIME]", issue.firstResponseDate == null ? null : issue.firstResponseDate.Value.ToString());
            // The assignee's user name is read only when assignedTo is set; otherwise the token is
            // removed.
            htmlBody = htmlBody.Replace("[ASSIGNEDTO]", issue.assignedTo == null ? null : issue.assignedToUser.userName);
            htmlBody = htmlBody.Replace("[ASSIGNEDDATE]", issue.assignedDate == null ? null : issue.assignedDate.Value.ToString());
            htmlBody = htmlBody.Replace("[PROGRESS]", progressDescSB.ToString());
            htmlBody = htmlBody.Replace("[ACTUALRESOLUTIONDATE]", issue.actualResolutionDate == null ? null : issue.actualResolutionDate.Value.ToString());
            htmlBody = htmlBody.Replace("[RESOLUTION]", issue.resolutionSummary);
            // [DATE] receives the server's current local time at generation, not a date stored on
            // the issue.
            htmlBody = htmlBody.Replace("[DATE]", DateTime.Now.ToString());
            htmlBody = htmlBody.Replace("[TICKETTYPE]", issue.ticketType.codeDesc);
            
            
                  // HtmlWorker turns the filled HTML into a list of top-level iTextSharp elements,
                  // with no style sheet. They are added in document order; despite the loop
                  // variable's name, each element may be a paragraph, a list or a table.
                  List<IElement> htmlarraylist = HtmlWorker.ParseToList(new StringReader(htmlBody), null);
            foreach (IElement table in htmlarraylist)
                {
                  document.Add(table);
                }

            // Each attachment's byte array is embedded as a PDF file attachment that keeps its
            // filename and MIME type. Because the bytes are supplied directly, the filename is
            // only a label and is not read from disk.
            if (issue.attachments.Count() > 0) {
                foreach (var attachment in issue.attachments) {
                    PdfFileSpecification fs = PdfFileSpecification.FileEmbedded(writer,
                            attachment.attachFilename, attachment.attachFilename, attachment.attachment, false,attachment.attachMimetype,null);
                    writer.AddFileAttachment(fs);
                }
            }
            // The PDF is not complete until Close writes its trailer and cross-reference data, so
            // Close must run before the stream is handed back.
            document.Close();
            return output;
        }

        /// <summary>
        /// Builds a knowledge-base article PDF from an HTML template containing [TITLE] and
        /// [DETAILS]. It works like printIssue but also sets a fixed header title and a bookmark,
        /// and shrinks oversized images before parsing.
        /// </summary>
        public MemoryStream printKB(Helpdesk.Domain.Entities.KB.KnowledgeBase kb, string fileName,string logo)
        {
            Document document = new Document(PageSize.A4, 50, 50, 25, 25);
            MemoryStream output = new MemoryStream();
            PdfWriter writer = PdfWriter.GetInstance(document, output);
            TwoColumnHeaderFooter PageEventHandler = new TwoColumnHeaderFooter();
            string title = "Knowledge Base Article";
            writer.PageEvent = PageEventHandler;
            PageEventHandler.HeaderFont = iTextSharp.text.FontFactory.GetFont("Courier-Bold", 10, iTextSharp.text.Font.BOLD);
            PageEventHandler.logoFileName = logo;
            PageEventHandler.Title = title;

            document.Open();
            // Called right after Open, while the first page is current, so the bookmark lands at
            // the top of the article. Passing the page height puts the destination at the page's
            // top edge.
            AddOutline(writer, title, document.PageSize.Height);

            string htmlBody = System.IO.File.ReadAllText(fileName);
        
            htmlBody = htmlBody.Replace("[TITLE]", kb.title);
            // find images and resize any taller than 1000
            kb.details = Regex.Replace(kb.details, "(<img\\b[^>]*\\bheight=\")(\\d{1,9})\"",
                m => int.Parse(m.Groups[2].Value) > 1000 ? m.Groups[1].Value + "600\"" : m.Value, RegexOptions.IgnoreCase);
            // [TITLE] is replaced before [DETAILS] is inserted, so the text [TITLE] inside the
            // article details is not replaced.
            htmlBody = htmlBody.Replace("[DETAILS]", kb.details);

            List<IElement> htmlarraylist = HtmlWorker.ParseToList(new StringReader(htmlBody), null);
            foreach (IElement table in htmlarraylist)
            {
                document.Add(table);
            }

            if (kb.attachments.Count() > 0)
            {
                foreach (var attachment in kb.attachments)
                {
                    PdfFileSpecification fs = PdfFileSpecification.FileEmbedded(writer,
                            attachment.attachFilename, attachment.attachFilename, attachment.attachment, false, attachment.attachMimetype, null);
                    writer.AddFileAttachment(fs);

                }
            }

            document.Close();

            return output;
        }

        /// <summary>
        /// Chooses the output format with a case-sensitive substring test, so "PDF" and "Survey
        /// PDF" both produce a PDF, while "pdf" or any other string produces CSV.
        /// </summary>
        public MemoryStream printSurveyReport(IEnumerable<SurveyReportViewModel> data, string reportTitle, string logo,string reportType)
        {
            if (reportType.Contains("PDF")) {
                return printSurveyReport(data, reportTitle, logo);
            }
            else {
                // The CSV path writes one line per data row with its question repeated. addHeader
                // is false, so only the title line precedes the data; the captions here only
                // choose which fields are written. The logo is not used.
                string[] colNames = { "Question", "Answer", "Number", "Percentage %", "Total" };

                return printExcelReport<SurveyReportViewModel>(data, reportTitle, colNames, false);
            }
        }

        /// <summary>
        /// Writes a survey PDF with one section per question. Each section has an underlined,
        /// centered heading and a table of that question's answers, and choice questions also get a
        /// bar chart of answer counts. Very small margins let the tables and charts use almost the
        /// full A4 width.
        /// </summary>
        public MemoryStream printSurveyReport(IEnumerable<SurveyReportViewModel> data, string reportTitle, string logo)
        {
            Document document = new Document(PageSize.A4, 1,1,1,5);
            MemoryStream output = new MemoryStream();
            PdfWriter writer = PdfWriter.GetInstance(document, output);
            TwoColumnHeaderFooter PageEventHandler = new TwoColumnHeaderFooter();

            writer.PageEvent = PageEventHandler;
            PageEventHandler.Title = reportTitle;
            PageEventHandler.HeaderFont = iTextSharp.text.FontFactory.GetFont("Courier-Bold", 10, iTextSharp.text.Font.BOLD);
            PageEventHandler.logoFileName = logo;
            document.Open();
            AddOutline(writer, reportTitle, document.PageSize.Height);

            // A section starts whenever question_text differs from the previous row's, so data is
            // expected to be grouped by question. For rows ordered Q1, Q1, Q2, Q1 there are three
            // sections, and the last repeats every Q1 row.
            string lastQuestion = "";
            bool displayChart = false;

            foreach (var row in data) {
                // Equals is called on the row's question text, so a null question_text throws
                // here.
                if (!row.question_text.Equals(lastQuestion)) {
                    document.Add(new Phrase("\n"));
                    document.Add(new Phrase("\n"));
                    iTextSharp.text.Chunk chunk = new iTextSharp.text.Chunk("Question : " + row.question_text);

                    // Underline 0.5 points thick, placed 1.5 points below the text baseline.
                    chunk.SetUnderline(.5f, -1.5f);

                    Paragraph para = new Paragraph(chunk);
                    para.Alignment = Element.ALIGN_CENTER;
                    document.Add(para);
                    document.Add(new Chunk("\n"));
                    // The query is deferred. It scans all of data again each time it is
                    // enumerated: once for the table rows, and twice more through the chart query
                    // (the Count in addChart and the point loop). data must therefore be a
                    // sequence that can be enumerated repeatedly.
                    var query = from q in data.AsQueryable()
                                where q.question_text == row.question_text
                                select new SurveyData
                                {
                                    answer = q.answer,
                                    number_ans = q.number_ans,
                                    percent = q.percentage,
                                    total_count = q.total_count
                                };
                    string[] colNames;
                    // Checkbox and radio-button questions have counts, so they get four columns
                    // and a chart. Any other option type, such as free text, gets an answer-only
                    // table. The test is a case-sensitive substring match, and a null option_type
                    // throws.
                    if (row.option_type.Contains("Checkbox") || row.option_type.Contains("RadioButton"))
                    {
                        colNames = new string[] { "Answer", "Number", "Percentage %", "Total" };
                        displayChart = true;
                    }
                    else {
                        colNames = new string[] { "Answer" };
                        displayChart = false;
                    }

                    // The column count comes from the captions, so addSurveyRows must emit exactly
                    // one cell per caption for rows to line up.
                    PdfPTable table = new PdfPTable(colNames.Length);
                    table.HorizontalAlignment = Element.ALIGN_CENTER;
                    // LockedWidth is not set, so the 85 percent width below is what sizes the
                    // centered table.
                    table.TotalWidth = document.PageSize.Width;
                    table.WidthPercentage = 85f;
                    // The first row, the gray caption row, is repeated at the top of every page
                    // the table spans.
                    table.HeaderRows = 1;
                    addTableHeaders(table, colNames);
                    addSurveyRows(table, query, colNames);

                    document.Add(table);

                    // Only chart sections end with a page break. Consecutive text-only questions
                    // share a page, and a question following a chart starts on a fresh one.
                    if (displayChart) {
                        var chartQuery = from q in query
                                         select new ChartData
                                         {
                                             x_val = q.answer,
                                             y_val = q.number_ans
                                         };
                        // Uses horizontal bars with answers on the category axis and the number of
                        // respondents as the value.
                        addChart(chartQuery, row.question_text, document, "Answer", "Number", SeriesChartType.Bar);
                        document.Add(Chunk.Nextpage);
                    }
                    // lastQuestion only changes when a new section is written, and it equals the
                    // current question after every row.
                    lastQuestion = row.question_text;
                }
            }

            document.Close();
            return output;
        }

        /// <summary>
        /// Format switch for tabular reports. The test is a case-sensitive substring match, and
        /// everything except "PDF" goes to CSV. The PDF path passes a null page size, which means
        /// A4. The CSV path ignores the logo, addCharts and chartGrouping.
        /// </summary>
        public MemoryStream printReports<T>(IEnumerable<T> data, string reportTitle,string[] colNames, string logo,string reportType, bool addHeader = true,bool addCharts = true, string chartGrouping = HelpdeskConstants.PRIORITY) {

            if (reportType.Contains("PDF"))
            {
                    return printPDFReport(data, reportTitle, colNames, logo, null, addHeader, addCharts, chartGrouping);
            }
            else {
               return printExcelReport<T>(data, reportTitle, colNames, addHeader);
            }

        }


        /// <summary>
        /// Builds a tabular PDF report: header handler and bookmark, one full-width table of all
        /// rows, and optionally a chart on the next page. The chart grouping string is passed
        /// through to the per-type chart builder.
        /// </summary>
        public MemoryStream printPDFReport<T>(IEnumerable<T> data, string reportTitle, string[] colNames, string logo,iTextSharp.text.Rectangle pagesize = null,bool addHeader = true,bool addCharts = true, string chartGrouping = HelpdeskConstants.PRIORITY) {
            Document document = new Document(pagesize == null ? PageSize.A4 : pagesize,1,1,1,5);
            MemoryStream output = new MemoryStream();
            PdfWriter writer = PdfWriter.GetInstance(document, output);
            TwoColumnHeaderFooter PageEventHandler = new TwoColumnHeaderFooter();

            writer.PageEvent = PageEventHandler;
            PageEventHandler.Title = reportTitle;
            PageEventHandler.HeaderFont = iTextSharp.text.FontFactory.GetFont("Courier-Bold", 10, iTextSharp.text.Font.BOLD);
            PageEventHandler.logoFileName = logo;
            document.Open();
            AddOutline(writer, reportTitle, document.PageSize.Height);


            // Cells fill the table left to right and wrap after colNames.Length cells, so each
            // caption must produce exactly one cell per row. Example: with captions ID, Foo and
            // Status for IssueReportViewModel, each row emits only two cells, and the second
            // record's ID lands in the first row's third column.
            PdfPTable table = new PdfPTable(colNames.Length);
            table.HeaderRows = 1;
            table.HorizontalAlignment = Element.ALIGN_LEFT;
            table.TotalWidth = document.PageSize.Width;
            table.WidthPercentage = 100f;

            // With addHeader false, no caption row is written, and the table starts directly with
            // data rows.
            if (addHeader) addTableHeaders(table, colNames);
            addTableRows<T>(table, data, colNames);

            document.Add(table);

            // The chart is skipped for empty data. Count() enumerates data once more before the
            // chart query enumerates it again.
            if (addCharts && data.Count() > 0) {
                document.Add(Chunk.Nextpage);
                addReportCharts(data, reportTitle, document, chartGrouping);
            }
                
            document.Close();

            return output;
        }

        /// <summary>
        /// Prints an issue list on an A3 page with the header row and no charts. The larger page
        /// leaves room for the many issue columns.
        /// </summary>
        public MemoryStream printPDF(IEnumerable<Issue> issues, string reportTitle, string[] colNames, string logo)
        {
            return printPDFReport(issues, reportTitle, colNames, logo,PageSize.A3, true, false);
        }

        /// <summary>
        /// Adds one bold, 10-point cell on a gray background for each caption, in the family held
        /// by the font field. CompleteRow fills out the row if fewer cells were added than the
        /// table has columns.
        /// </summary>
        public void addTableHeaders(PdfPTable table, string[] colNames)
        {
            iTextSharp.text.Font fontTable = FontFactory.GetFont(font,10, iTextSharp.text.Font.BOLD);
            foreach (string colName in colNames)
            {
                PdfPCell cell = new PdfPCell(new Phrase(colName, fontTable));
                cell.BackgroundColor = iTextSharp.text.BaseColor.Gray;
                table.AddCell(cell);
            }
            table.CompleteRow();
        }

        /// <summary>
        /// Sets the family used by addTableHeaders. Calling it with no argument selects Courier,
        /// and the choice lasts for the life of this instance.
        /// </summary>
        public void setFont(string reportFont = "Courier") {
            font = reportFont;
        }


        /// <summary>
        /// Loads the image file and draws it at absolute coordinates (50, 50), measured in points
        /// from the page's lower-left corner. This ignores margins and flowing content.
        /// </summary>
        public void setLogo(string fileName, Document doc) {
            iTextSharp.text.Image gif = iTextSharp.text.Image.GetInstance(fileName);
            gif.SetAbsolutePosition(50, 50);
            doc.Add(gif); // adding image to document
            
        }

        /// <summary>
        /// Adds a top-level bookmark titled Title. FITH opens the page fit to width, scrolled to
        /// the vertical position Position, and the bookmark refers to the page current at the time
        /// of the call. The second argument is the text of the outline's action name.
        /// </summary>
        public void AddOutline(PdfWriter writer, string Title, float Position)
        {
            var mDest = new PdfDestination(PdfDestination.FITH, Position);
            var mOutline = new PdfOutline(writer.DirectContent.RootOutline, mDest, Title);
            writer.DirectContent.AddOutline(mOutline, "Name = " + Title);
        }

        /// <summary>
        /// Ad-hoc issue report as PDF: A3 page, header row, no charts.
        /// </summary>
        public MemoryStream printAdhocPDF(IEnumerable<AdhocIssueViewModel> issues, string reportTitle, string[] colNames, string logo)
        {
            return printPDFReport(issues, reportTitle, colNames, logo, PageSize.A3, true, false);
        }

        /// <summary>
        /// Ad-hoc issue report as CSV, with the header row included by default.
        /// </summary>
        public MemoryStream printAdhocExcel(IEnumerable<AdhocIssueViewModel> issues, string reportTitle,string[] colNames)
        {
            return printExcelReport(issues, reportTitle, colNames);
        }

        /// <summary>
        /// Builds CSV text in memory and returns it as UTF-8 bytes in a MemoryStream. The first
        /// line carries the unquoted title in the fourth field, padded with empty fields, followed
        /// by an optional caption line. Row text then comes from the typed addExcelRows overload
        /// chosen by T's name.
        /// </summary>
        public MemoryStream printExcelReport<T>(IEnumerable<T> data, string reportTitle, string[] colNames, bool addHeader = true) {
            MemoryStream output = new MemoryStream();
            StringBuilder result = new StringBuilder();

            result.AppendLine(",,," + reportTitle + ",,,");
            if (addHeader)
            {
                // Each caption is quoted and escaped. Example: captions ID and Summary produce the
                // line "ID","Summary", with a trailing comma.
                foreach (string colname in colNames)
                {
                    result.Append(quote).Append(csv(colname)).Append(quote).Append(comma);
                }
                result.Append(Environment.NewLine);
            }
            // Matching uses only the simple type name, not the namespace. A T whose name is not
            // listed gets just the title and caption lines, with no data rows.
            string className = typeof(T).Name;
            switch (className) {
                case "IssueReportViewModel":
                    result = addExcelRows(result, (IEnumerable<IssueReportViewModel>)data, colNames);
                    break;
                case "IssueSummaryRptViewModel":
                    result = addExcelRows(result, (IEnumerable<IssueSummaryRptViewModel>)data, colNames);
                    break;
                case "AverageDaysReportViewModel":
                    result = addExcelRows(result, (IEnumerable<AverageDaysReportViewModel>)data, colNames);
                    break;
                case "GenericReportViewModel":
                    result = addExcelRows(result, (IEnumerable<GenericReportViewModel>)data, colNames);
                    break;
                case "SLAComplianceReportViewModel":
                    result = addExcelRows(result, (IEnumerable<SLAComplianceReportViewModel>)data, colNames);
                    break;
                case "SurveyReportViewModel":
                    result = addExcelRows(result, (IEnumerable<SurveyReportViewModel>)data, colNames);
                    break;
                case "Issue":
                    result = addExcelRows(result, (IEnumerable<Issue>)data, colNames);
                    break;
                case "AdhocIssueViewModel":
                    result = addExcelRows(result, (IEnumerable<AdhocIssueViewModel>)data, colNames);
                    break;

                case "AverageRatingsViewModel":
                    result = addExcelRows(result, (IEnumerable<AverageRatingsViewModel>)data, colNames);
                    break;
                case "AverageResponseTimeViewModel":
                    result = addExcelRows(result, (IEnumerable<AverageResponseTimeViewModel>)data, colNames);
                    break;

            }

            // GetBytes emits no byte-order mark. The stream's position is left at the end after
            // Write, so a reader must rewind it or use ToArray.
            byte[] bytes = Encoding.UTF8.GetBytes(result.ToString());
            output.Write(bytes, 0, bytes.Length);

            return output;
        }

        #region AddTableRows reflection
        /// <summary>
        /// For empty data, adds a single borderless cell reading "No Data Found" that spans every
        /// column, 50 points tall with 25 points of top padding. The type dispatch still runs
        /// afterwards but has no rows to add.
        /// </summary>
        private void addTableRows<T>(PdfPTable table, IEnumerable<T> dataList, string[] colNames) {

            if (dataList.Count() <= 0) {
                PdfPCell cell = new PdfPCell(new Phrase("No Data Found"));
                cell.Colspan = colNames.Length;
                cell.HorizontalAlignment = 1; //0=Left, 1=Centre, 2=Right
                cell.PaddingTop = 25;
                cell.FixedHeight = 50;
                cell.Border = 0;
                table.AddCell(cell);
            }
            
            // Casting IEnumerable<T> to the listed element type succeeds because T has that name.
            // Overload resolution then picks the typed private addTableRows for that element type.
            switch (typeof(T).Name)
            { 
                case "SLAComplianceReportViewModel":
                    addTableRows(table, (IEnumerable<SLAComplianceReportViewModel>)dataList, colNames);
                    break;
                case "IssueReportViewModel":
                    addTableRows(table, (IEnumerable<IssueReportViewModel>)dataList, colNames);
                    break;
                case "IssueSummaryRptViewModel":
                    addTableRows(table, (IEnumerable<IssueSummaryRptViewModel>)dataList, colNames);
                    break;
                case "AverageDaysReportViewModel":
                    addTableRows(table, (IEnumerable<AverageDaysReportViewModel>)dataList, colNames);
                    break;
                case "GenericReportViewModel":
                    addTableRows(table, (IEnumerable<GenericReportViewModel>)dataList, colNames);
                    break;
                case "SurveyReportViewModel":
                    addTableRows(table, (IEnumerable<SurveyReportViewModel>)dataList, colNames);
                    break;
                case "Issue":
                    addTableRows(table, (IEnumerable<Issue>)dataList, colNames);
                    break;
                case "AdhocIssueViewModel":
                    addTableRows(table, (IEnumerable<AdhocIssueViewModel>)dataList, colNames);
                    break;
                case "AverageRatingsViewModel":
                    addTableRows(table, (IEnumerable<AverageRatingsViewModel>)dataList, colNames);
                    break;

                case "AverageResponseTimeViewModel":
                    addTableRows(table, (IEnumerable<AverageResponseTimeViewModel>)dataList, colNames);
                    break;
            }
        }
        #endregion

        #region Adding of table rows
        /// <summary>
        /// Maps captions to Issue fields and its related records. Captions not listed produce no
        /// cell. The related records read without null checks, namely identifiedByUser, category,
        /// client, status, priority, urgency and impact, must be loaded. subCategory and project
        /// may be absent.
        /// </summary>
        private void addTableRows(PdfPTable table, IEnumerable<Issue> issues, string[] colNames)
        {
            foreach (Issue issue in issues)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "ID": table.AddCell(new Phrase(issue.ID.ToString())); break;
                        case "Summary": table.AddCell(issue.issueSummary); break;
                        case "Description": table.AddCell(issue.issueDesc); break;
                        case "Identified By": table.AddCell(issue.identifiedByUser.userName); break;
                        case "Identified Date": table.AddCell(issue.identifiedDate.ToString()); break;
                        case "Target Resolution Date": table.AddCell(issue.targetResolutionDate.ToString()); break;
                        // A missing assignee becomes an empty cell text, whereas missing dates
                        // below are passed as null.
                        case "Assigned To": table.AddCell(issue.assignedToUser == null ? string.Empty : issue.assignedToUser.userName); break;
                        case "Assigned Date": table.AddCell(issue.assignedDate == null ? null : issue.assignedDate.Value.ToString()); break;
                        case "Category": table.AddCell(issue.category.codeDesc); break;
                        case "Sub-Category": table.AddCell(issue.subCategory?.codeDesc); break;
                        case "Client": table.AddCell(issue.client.clientName); break;
                        case "Project": table.AddCell(issue.project?.projectName); break;
                        case "Status": table.AddCell(issue.status.codeDesc); break;
                        case "Priority": table.AddCell(issue.priority.codeDesc); break;
                        case "Urgency": table.AddCell(issue.urgency.codeDesc); break;
                        case "Impact": table.AddCell(issue.impact.codeDesc); break;
                        case "Request Cost": table.AddCell(issue.requestCost == null ? null : issue.requestCost.Value.ToString()); break;
                        // The approver's name is read only when approvedBy is set.
                        case "Authorized By": table.AddCell(issue.approvedBy==null ? string.Empty : issue.approvedByUser.userName); break;
                        case "Authorized Date": table.AddCell(issue.approvedDate == null ? null : issue.approvedDate.Value.ToString()); break;
                        case "Resolution Code": table.AddCell(issue.resolutionCode == null ? null : issue.resolutionCode.codeDesc); break;
                    }

                }
            }
        }

        /// <summary>
        /// Maps the captions of the flat issue report row. Dates go through ToString, so they
        /// follow the current culture.
        /// </summary>
        private void addTableRows(PdfPTable table, IEnumerable<IssueReportViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "ID": table.AddCell(new Phrase(issue.ID.ToString())); break;
                        case "Summary": table.AddCell(issue.issue_summary); break;
                        case "Target Resolution Date": table.AddCell(issue.target_resolution_date.ToString()); break;
                        case "Assigned To": table.AddCell(issue.assignedTo == null ? string.Empty : issue.assignedTo); break;
                        case "Assigned Date": table.AddCell(issue.assigned_date == null ? null : issue.assigned_date.Value.ToString()); break;
                        case "Client": table.AddCell(issue.client_name); break;
                        case "Project": table.AddCell(issue.project); break;
                        case "Status": table.AddCell(issue.status); break;
                        case "Priority": table.AddCell(issue.priority); break;
                    }
                }
            }
        }

        /// <summary>
        /// Captions are matched after lower-casing, so "Total Open" and "total open" behave the
        /// same. Client, Project and User all show the group label grp_name. Each total is read
        /// with .Value, so a row with a missing total throws InvalidOperationException.
        /// </summary>
        private void addTableRows(PdfPTable table, IEnumerable<IssueSummaryRptViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName.ToLower()) {
                        case "client": table.AddCell(issue.grp_name); break;
                        case "project": table.AddCell(issue.grp_name); break;
                        case "user": table.AddCell(issue.grp_name); break;
                        case "total open": table.AddCell(issue.total_open.Value.ToString()); break;
                        case "total closed": table.AddCell(issue.total_closed.Value.ToString()); break;
                        case "total overdue": table.AddCell(issue.total_overdue.Value.ToString()); break;
                        case "total issues": table.AddCell(issue.total_issues.Value.ToString()); break;
                        case "total unassigned": table.AddCell(issue.total_unassigned.Value.ToString()); break;
                        case "total held": table.AddCell(issue.total_held.Value.ToString()); break;
                    }
                }
            }
        }

        /// <summary>
        /// Captions are lower-cased before matching. Group captions show breakdown_type, and the
        /// Priority, Project, Assignee and Client captions show average_type. Example: Priority
        /// Group, Assignee and Average Days give breakdown_type, average_type and average_days.
        /// </summary>
        private void addTableRows(PdfPTable table, IEnumerable<AverageDaysReportViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName.ToLower())
                    {
                        case "priority group": table.AddCell(issue.breakdown_type); break;
                        case "project group": table.AddCell(issue.breakdown_type); break;
                        case "priority": table.AddCell(issue.average_type); break;
                        case "project": table.AddCell(issue.average_type); break;
                        case "assignee": table.AddCell(issue.average_type); break;
                        case "client": table.AddCell(issue.average_type); break;
                        case "average days": table.AddCell(issue.average_days.ToString()); break;
                    }
                }
            }
        }

        /// <summary>
        /// Identified On and Target Resolution Date read .Value, so those dates must be present.
        /// The Rating and Average Rating captions both show average_rating.
        /// </summary>
        private void addTableRows(PdfPTable table, IEnumerable<GenericReportViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "ID": table.AddCell(new Phrase(issue.ID.ToString())); break;
                        case "Summary": table.AddCell(issue.issue_summary); break;
                        case "Identified By": table.AddCell(issue.identified_by); break;
                        case "Identified On": table.AddCell(issue.identified_on.Value.ToString()); break;
                        case "Target Resolution Date": table.AddCell(issue.target_resolution_date.Value.ToString()); break;
                        case "Actual Resolution Date": table.AddCell(issue.actual_resolution_date.ToString()); break;
                        case "Assigned To": table.AddCell(issue.assigned_to == null ? string.Empty : issue.assigned_to); break;
                        case "Assigned Date": table.AddCell(issue.assigned_date == null ? null : issue.assigned_date.Value.ToString()); break;
                        case "Category": table.AddCell(issue.category); break;
                        case "Client": table.AddCell(issue.client_name); break;
                        case "Status": table.AddCell(issue.status); break;
                        case "Priority": table.AddCell(issue.priority); break;
                        case "Ticket Type": table.AddCell(issue.ticket_type); break;
                        // A missing escalation date or level gives an empty cell.
                        case "Escalation Date": table.AddCell(issue.escalation_date == null ? string.Empty : issue.escalation_date.Value.ToString()); break;
                        case "Escalated To": table.AddCell(issue.escalation_level == null ? string.Empty : issue.escalation_level.ToString()); break;
                        case "Rating": 
                        case "Average Rating": table.AddCell(issue.average_rating.ToString()); break;
                    }
                }
            }
        }

        /// <summary>
        /// The SLA row has no separate assignee field, so Assigned To shows user_name. Target
        /// Resolution Date reads .Value and must be present.
        /// </summary>
        private void addTableRows(PdfPTable table, IEnumerable<SLAComplianceReportViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "ID": table.AddCell(new Phrase(issue.ID.ToString())); break;
                        case "Summary": table.AddCell(issue.issue_summary); break;
                        case "Target Resolution Date": table.AddCell(issue.target_resolution_date.Value.ToString()); break;
                        case "Category": table.AddCell(issue.category); break;
                        case "Status": table.AddCell(issue.status); break;
                        case "Priority": table.AddCell(issue.priority); break;
                        case "Assigned To": table.AddCell(issue.user_name); break;
                        case "Actual Resolution Date": table.AddCell(issue.actual_resolution_date == null ? string.Empty : issue.actual_resolution_date.Value.ToString()); break;
                        case "Ticket Type": table.AddCell(issue.ticket_type); break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the survey answers table. Answers use the default left alignment. The three
        /// numeric columns are built as explicit cells so that they can be right-aligned.
        /// </summary>
        private void addSurveyRows(PdfPTable table, IEnumerable<SurveyData> query, string[] colNames)
        {
            foreach (SurveyData data in query) {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "Answer": table.AddCell(data.answer); break;
                        case "Number": 
                            PdfPCell numCell = new PdfPCell(new Phrase(data.number_ans.ToString()));
                                    numCell.HorizontalAlignment = 2;
                                    table.AddCell(numCell); 
                            break;
                        case "Percentage %":
                            // N2 gives two decimals with culture-specific separators, followed by
                            // a percent sign. For example, 33.333 is shown as 33.33%.
                            PdfPCell perCell = new PdfPCell(new Phrase(string.Format("{0:N2}%", data.percent)));
                                    perCell.HorizontalAlignment = 2;
                                    table.AddCell(perCell);
                            break;
                        case "Total":
                            PdfPCell totalCell = new PdfPCell(new Phrase(data.total_count.ToString()));
                                    totalCell.HorizontalAlignment = 2;
                                    table.AddCell(totalCell);
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// The ad-hoc row uses the captions Id and Issue Summary, not ID and Summary, so callers
        /// must pass these exact spellings. Identified On and Target Resolution Date read .Value
        /// and must be present.
        /// </summary>
        private void addTableRows(PdfPTable table, IEnumerable<AdhocIssueViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "Id": table.AddCell(new Phrase(issue.ID.ToString())); break;
                        case "Issue Summary": table.AddCell(issue.issue_summary); break;
                        case "Identified By": table.AddCell(issue.identified_by); break;
                        case "Identified On": table.AddCell(issue.identified_on.Value.ToString()); break;
                        case "Target Resolution Date": table.AddCell(issue.target_resolution_date.Value.ToString()); break;
                        case "Actual Resolution Date": table.AddCell(issue.actual_resolution_date == null ? null : issue.actual_resolution_date.Value.ToString()); break;
                        case "Assigned To": table.AddCell(issue.assigned_to); break;
                        case "Assigned Date": table.AddCell(issue.assigned_date == null ? null : issue.assigned_date.Value.ToString()); break;
                        case "Category": table.AddCell(issue.category); break;
                        case "Sub Category": table.AddCell(issue.sub_category); break;
                        case "Client": table.AddCell(issue.client); break;
                        case "Project": table.AddCell(issue.project); break;
                        case "Status": table.AddCell(issue.status); break;
                        case "Priority": table.AddCell(issue.priority); break;
                        case "Urgency": table.AddCell(issue.urgency); break;
                        case "Impact": table.AddCell(issue.impact); break;
                        case "Resolution": table.AddCell(issue.resolution); break;
                        case "Service Type": table.AddCell(issue.service_type); break;
                        case "First Response Date": table.AddCell(issue.first_response_date == null ? null : issue.first_response_date.Value.ToString()); break;
                        case "Rating": table.AddCell(issue.rating.ToString()); break;
                    }
                }
            }
        }

        /// <summary>
        /// Assignee and Requestor both show user_name. The caller passes whichever caption matches
        /// how the averages were grouped.
        /// </summary>
        private void addTableRows(PdfPTable table, IEnumerable<AverageRatingsViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "Assignee": 
                        case "Requestor": table.AddCell(new Phrase(issue.user_name)); break;
                        case "Category": table.AddCell(issue.category); break;
                        case "Average Rating": table.AddCell(issue.avg_rating.ToString()); break;
                    }
                }
            }
        }

        /// <summary>
        /// One row per user. Assignee or Requestor labels the user column, and the average first
        /// response is formatted with ToString.
        /// </summary>
        private void addTableRows(PdfPTable table, IEnumerable<AverageResponseTimeViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "Assignee":
                        case "Requestor": table.AddCell(new Phrase(issue.user_name)); break;
                        case "Average Response Time": table.AddCell(issue.avg_first_response.ToString()); break;
                    }
                }
            }
        }
        #endregion

        #region Adding Excel Rows
        /// <summary>
        /// Appends one CSV line per ad-hoc row, with fields in caption order and a trailing comma.
        /// It returns the same builder it was given, so the caller's reassignment refers to the
        /// same instance.
        /// </summary>
        private StringBuilder addExcelRows(StringBuilder result, IEnumerable<AdhocIssueViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "Id": result.Append(quote).Append(csv(issue.ID.ToString())).Append(quote).Append(comma); break;
                        case "Issue Summary": result.Append(quote).Append(csv(issue.issue_summary)).Append(quote).Append(comma); break;
                        case "Identified By": result.Append(quote).Append(csv(issue.identified_by)).Append(quote).Append(comma); break;
                        case "Identified On": result.Append(quote).Append(csv(issue.identified_on.Value.ToString())).Append(quote).Append(comma); break;
                        case "Target Resolution Date": result.Append(quote).Append(csv(issue.target_resolution_date.Value.ToString())).Append(quote).Append(comma); break;
                        case "Assigned To": result.Append(quote).Append(csv(issue.assigned_to==null ? string.Empty : issue.assigned_to)).Append(quote).Append(comma); break;
                        case "Assigned Date": result.Append(quote).Append(csv(issue.assigned_date == null ? null : issue.assigned_date.Value.ToString())).Append(quote).Append(comma); break;
                        case "Category": result.Append(quote).Append(csv(issue.category)).Append(quote).Append(comma); break;
                        case "Sub Category": result.Append(quote).Append(csv(issue.sub_category)).Append(quote).Append(comma); break;
                        case "Client": result.Append(quote).Append(csv(issue.client)).Append(quote).Append(comma); break;
                        case "Project": result.Append(quote).Append(csv(issue.project)).Append(quote).Append(comma); break;
                        case "Status": result.Append(quote).Append(csv(issue.status)).Append(quote).Append(comma); break;
                        case "Priority": result.Append(quote).Append(csv(issue.priority)).Append(quote).Append(comma); break;
                        case "Urgency": result.Append(quote).Append(csv(issue.urgency)).Append(quote).Append(comma); break;
                        case "Impact": result.Append(quote).Append(csv(issue.impact)).Append(quote).Append(comma); break;
                        case "Resolution": result.Append(quote).Append(csv(issue.resolution)).Append(quote).Append(comma); break;
                        case "Service Type": result.Append(quote).Append(csv(issue.service_type)).Append(quote).Append(comma); break;
                        case "Actual Resolution Date": result.Append(quote).Append(csv(issue.actual_resolution_date == null ? null : issue.actual_resolution_date.Value.ToString())).Append(quote).Append(comma); break;
                        case "First Response Date": result.Append(quote).Append(csv(issue.first_response_date == null ? null : issue.first_response_date.Value.ToString())).Append(quote).Append(comma); break;
                        // Rating is written without quotes or escaping, so the numeric text stands
                        // on its own as a field.
                        case "Rating": result.Append(issue.rating.ToString()).Append(comma); break;
                    }
                }
                result.Append(Environment.NewLine);
            }

            return result;
        }

        /// <summary>
        /// CSV version of the Issue mapping, with the same related-record requirements as the PDF
        /// version. Issues with no assignee or approver get an empty quoted field.
        /// </summary>
        private StringBuilder addExcelRows(StringBuilder result, IEnumerable<Issue> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "ID": result.Append(quote).Append(csv(issue.ID.ToString())).Append(quote).Append(comma); break;
                        case "Summary": result.Append(quote).Append(csv(issue.issueSummary)).Append(quote).Append(comma); break;
                        case "Description": result.Append(quote).Append(csv(issue.issueDesc)).Append(quote).Append(comma); break;
                        case "Identified By": result.Append(quote).Append(csv(issue.identifiedByUser.userName)).Append(quote).Append(comma); break;
                        case "Identified Date": result.Append(quote).Append(csv(issue.identifiedDate.ToString())).Append(quote).Append(comma); break;
                        case "Target Resolution Date": result.Append(quote).Append(csv(issue.targetResolutionDate.ToString())).Append(quote).Append(comma); break;
                        case "Assigned To": result.Append(quote).Append(csv(issue.assignedToUser == null ? string.Empty : issue.assignedToUser.userName)).Append(quote).Append(comma); break;
                        case "Assigned Date": result.Append(quote).Append(csv(issue.assignedDate == null ? null : issue.assignedDate.Value.ToString())).Append(quote).Append(comma); break;
                        case "Category": result.Append(quote).Append(csv(issue.category.codeDesc)).Append(quote).Append(comma); break;
                        case "Sub-Category": result.Append(quote).Append(csv(issue.subCategory?.codeDesc)).Append(quote).Append(comma); break;
                        case "Client": result.Append(quote).Append(csv(issue.client.clientName)).Append(quote).Append(comma); break;
                        case "Project": result.Append(quote).Append(csv(issue.project?.projectName)).Append(quote).Append(comma); break;
                        case "Status": result.Append(quote).Append(csv(issue.status.codeDesc)).Append(quote).Append(comma); break;
                        case "Priority": result.Append(quote).Append(csv(issue.priority.codeDesc)).Append(quote).Append(comma); break;
                        case "Urgency": result.Append(quote).Append(csv(issue.urgency.codeDesc)).Append(quote).Append(comma); break;
                        case "Impact": result.Append(quote).Append(csv(issue.impact.codeDesc)).Append(quote).Append(comma); break;
                        case "Request Cost": result.Append(quote).Append(csv(issue.requestCost == null ? null : issue.requestCost.Value.ToString())).Append(quote).Append(comma); break;
                        case "Authorized By": result.Append(quote).Append(csv(issue.approvedBy == null ? string.Empty : issue.approvedByUser.userName)).Append(quote).Append(comma); break;
                        case "Authorized Date": result.Append(quote).Append(csv(issue.approvedDate == null ? null : issue.approvedDate.Value.ToString())).Append(quote).Append(comma); break;
                    }
                }
                result.Append(Environment.NewLine);
            }

            return result;
        }

        /// <summary>
        /// CSV version of the flat issue report row, with the same captions as the PDF mapping.
        /// </summary>
        private StringBuilder addExcelRows(StringBuilder result, IEnumerable<IssueReportViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "ID": result.Append(quote).Append(csv(issue.ID.ToString())).Append(quote).Append(comma); break;
                        case "Summary": result.Append(quote).Append(csv(issue.issue_summary)).Append(quote).Append(comma); break;
                        case "Target Resolution Date": result.Append(quote).Append(csv(issue.target_resolution_date.ToString())).Append(quote).Append(comma); break;
                        case "Assigned To": result.Append(quote).Append(csv(issue.assignedTo == null ? string.Empty : issue.assignedTo)).Append(quote).Append(comma); break;
                        case "Assigned Date": result.Append(quote).Append(csv(issue.assigned_date == null ? null : issue.assigned_date.Value.ToString())).Append(quote).Append(comma); break;
                        case "Client": result.Append(quote).Append(csv(issue.client_name)).Append(quote).Append(comma); break;
                        case "Project": result.Append(quote).Append(csv(issue.project)).Append(quote).Append(comma); break;
                        case "Status": result.Append(quote).Append(csv(issue.status)).Append(quote).Append(comma); break;
                        case "Priority": result.Append(quote).Append(csv(issue.priority)).Append(quote).Append(comma); break;
                    }
                }
                result.Append(Environment.NewLine);
            }
            return result;
        }
    
        /// <summary>
        /// Matching here is case-sensitive, unlike the lower-cased PDF mapping. Group, Project and
        /// Client all write grp_name. Totals go through nullable ToString, so a missing total
        /// writes an empty quoted field instead of throwing.
        /// </summary>
        private StringBuilder addExcelRows(StringBuilder result, IEnumerable<IssueSummaryRptViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "Group": case "Project": case "Client": result.Append(quote).Append(csv(issue.grp_name)).Append(quote).Append(comma); break;
                        case "Total Issues": result.Append(quote).Append(csv(issue.total_issues.ToString())).Append(quote).Append(comma); break;
                        case "Total Open": result.Append(quote).Append(csv(issue.total_open.ToString())).Append(quote).Append(comma); break;
                        case "Total Overdue": result.Append(quote).Append(csv(issue.total_overdue.ToString())).Append(quote).Append(comma); break;
                        case "Total Closed": result.Append(quote).Append(csv(issue.total_closed.ToString())).Append(quote).Append(comma); break;
                        case "Total Held": result.Append(quote).Append(csv(issue.total_held.ToString())).Append(quote).Append(comma); break;
                        case "Total Unassigned": result.Append(quote).Append(csv(issue.total_unassigned.ToString())).Append(quote).Append(comma); break;
                    }
                }
                result.Append(Environment.NewLine);
            }
            return result;
        }

        /// <summary>
        /// Accepts more caption aliases than the PDF mapping: Breakdown, and Average Type or Days,
        /// map to the same three fields. average_days is passed as an object and formatted by its
        /// own ToString.
        /// </summary>
        private StringBuilder addExcelRows(StringBuilder result, IEnumerable<AverageDaysReportViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "Breakdown": case "Priority Group": case "Project Group": result.Append(quote).Append(csv(issue.breakdown_type)).Append(quote).Append(comma); break;
                        case "Average Type": case "Priority": case "Project": case "Client": case "Assignee": result.Append(quote).Append(csv(issue.average_type)).Append(quote).Append(comma); break;
                        case "Days": case "Average Days": result.Append(quote).Append(csv(issue.average_days)).Append(quote).Append(comma); break;
                    }
                }
                result.Append(Environment.NewLine);
            }
            return result;
        }

        /// <summary>
        /// Most fields are quoted and escaped. Identified By and Identified On are concatenated
        /// directly between quote marks, while the escalation fields and the ratings are written
        /// unquoted. Target Resolution Date reads .Value and must be present.
        /// </summary>
        private StringBuilder addExcelRows(StringBuilder result, IEnumerable<GenericReportViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "ID": result.Append(quote).Append(csv(issue.ID.ToString())).Append(quote).Append(comma); break;
                        case "Summary": result.Append(quote).Append(csv(issue.issue_summary)).Append(quote).Append(comma); break;
                        case "Target Resolution Date": result.Append(quote).Append(csv(issue.target_resolution_date.Value.ToString())).Append(quote).Append(comma); break;
                        case "Assigned To": result.Append(quote).Append(csv(issue.assigned_to == null ?  string.Empty : issue.assigned_to)).Append(quote).Append(comma); break;
                        case "Assigned Date": result.Append(quote).Append(csv(issue.assigned_date == null ? null : issue.assigned_date.Value.ToString())).Append(quote).Append(comma); break;
                        case "Client": result.Append(quote).Append(csv(issue.client_name)).Append(quote).Append(comma); break;
                        case "Actual Resolution Date": result.Append(quote).Append(csv(issue.actual_resolution_date)).Append(quote).Append(comma); break;
                        case "Status": result.Append(quote).Append(csv(issue.status)).Append(quote).Append(comma); break;
                        case "Priority": result.Append(quote).Append(csv(issue.priority)).Append(quote).Append(comma); break;
                        case "Category": result.Append(quote).Append(csv(issue.category)).Append(quote).Append(comma); break;
                        case "Identified By": result.Append(quote + issue.identified_by + quote).Append(comma); break;
                        case "Identified On": result.Append(quote + issue.identified_on+ quote).Append(comma); break;
                        case "Escalation Date": result.Append((issue.escalation_date==null ? string.Empty : issue.escalation_date.Value.ToString())).Append(comma); break;
                        case "Escalated To": result.Append((issue.escalation_level == null ? string.Empty : issue.escalation_level.ToString())).Append(comma); break;
                        case "Rating":
                        case "Average Rating": result.Append(issue.average_rating.ToString() + ","); break;

                    }
                }
                result.Append(Environment.NewLine);
            }
            return result;
        }

        /// <summary>
        /// Username and Assigned To are aliases for user_name. A missing actual resolution date
        /// gives an empty quoted field.
        /// </summary>
        private StringBuilder addExcelRows(StringBuilder result, IEnumerable<SLAComplianceReportViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "ID": result.Append(quote).Append(csv(issue.ID.ToString())).Append(quote).Append(comma); break;
                        case "Summary": result.Append(quote).Append(csv(issue.issue_summary)).Append(quote).Append(comma); break;
                        case "Target Resolution Date": result.Append(quote).Append(csv(issue.target_resolution_date.Value.ToString())).Append(quote).Append(comma); break;
                        case "Actual Resolution Date": result.Append(quote).Append(csv(issue.actual_resolution_date == null ? string.Empty : issue.actual_resolution_date.Value.ToString())).Append(quote).Append(comma); break;
                        case "Category": result.Append(quote).Append(csv(issue.category)).Append(quote).Append(comma); break;
                        case "Username": case "Assigned To": result.Append(quote).Append(csv(issue.user_name)).Append(quote).Append(comma); break;
                        case "Status": result.Append(quote).Append(csv(issue.status)).Append(quote).Append(comma); break;
                        case "Priority": result.Append(quote).Append(csv(issue.priority)).Append(quote).Append(comma); break;
                        case "Ticket Type": result.Append(quote).Append(csv(issue.ticket_type)).Append(quote).Append(comma); break;
                    }
                }
                result.Append(Environment.NewLine);
            }
            return result;
        }

        /// <summary>
        /// Writes one line per answer row, repeating the question text on every line. The
        /// percentage is given two decimals with no percent sign: 33.333 becomes "33.33".
        /// </summary>
        private StringBuilder addExcelRows(StringBuilder result, IEnumerable<SurveyReportViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "Question": result.Append(quote).Append(csv(issue.question_text)).Append(quote).Append(comma); break;
                        case "Answer": result.Append(quote).Append(csv(issue.answer)).Append(quote).Append(comma); break;
                        case "Number": result.Append(quote).Append(csv(issue.number_ans)).Append(quote).Append(comma); break;
                        case "Percentage %": result.Append(quote).Append(csv(string.Format("{0:N2}",issue.percentage))).Append(quote).Append(comma); break;
                        case "Total": result.Append(quote).Append(csv(issue.total_count)).Append(quote).Append(comma); break;
                    }
                }
                result.Append(Environment.NewLine);
            }
            return result;
        }

        /// <summary>
        /// Writes one line per user with the user name and the average first response time.
        /// </summary>
        private StringBuilder addExcelRows(StringBuilder result, IEnumerable<AverageResponseTimeViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "Average Response Time": result.Append(quote).Append(csv(issue.avg_first_response)).Append(quote).Append(comma); break;
                        case "Assignee":
                        case "Requestor" : result.Append(quote).Append(csv(issue.user_name)).Append(quote).Append(comma); break;
                    }
                }
                result.Append(Environment.NewLine);
            }
            return result;
        }

        /// <summary>
        /// Writes one line per user or category with its average rating.
        /// </summary>
        private StringBuilder addExcelRows(StringBuilder result, IEnumerable<AverageRatingsViewModel> dataList, string[] colNames)
        {
            foreach (var issue in dataList)
            {
                foreach (string colName in colNames)
                {
                    switch (colName)
                    {
                        case "Average Rating": result.Append(quote).Append(csv(issue.avg_rating)).Append(quote).Append(comma); break;
                        case "Assignee":
                        case "Requestor": result.Append(quote).Append(csv(issue.user_name)).Append(quote).Append(comma); break;
                        case "Category": result.Append(quote).Append(csv(issue.category)).Append(quote).Append(comma); break;
                    }
                }
                result.Append(Environment.NewLine);
            }
            return result;
        }
        #endregion

        #region Chart Data
        /// <summary>
        /// Chooses a chart builder by T's simple name. IssueSummaryRptViewModel,
        /// AverageDaysReportViewModel, SurveyReportViewModel and AdhocIssueViewModel have no case
        /// here, so those reports get no chart.
        /// </summary>
        private void addReportCharts<T>(IEnumerable<T> dataList, string reportTitle, Document doc, string chartGrouping)
         {
             switch (typeof(T).Name)
             {
                 case "SLAComplianceReportViewModel":
                     addReportChart((IEnumerable<SLAComplianceReportViewModel>)dataList,reportTitle,doc,chartGrouping);
                     break;
                 case "IssueReportViewModel":
                     addReportChart((IEnumerable<IssueReportViewModel>)dataList, reportTitle,doc,chartGrouping);
                     break;
                 case "GenericReportViewModel":
                     addReportChart((IEnumerable<GenericReportViewModel>)dataList, reportTitle, doc, chartGrouping);
                     break;

                 case "AverageRatingsViewModel":
                     addReportChart((IEnumerable<AverageRatingsViewModel>)dataList, reportTitle, doc, chartGrouping);
                     break;
                 case "AverageResponseTimeViewModel":
                     addReportChart((IEnumerable<AverageResponseTimeViewModel>)dataList, reportTitle, doc,chartGrouping);
                     break;
                 case "Issue":
                     addReportChart((IEnumerable<Issue>)dataList, reportTitle, doc,chartGrouping);
                     break;
                     
             }
        }

        /// <summary>
        /// Renders a one-series chart to PNG with the charting control, then places it centered in
        /// the PDF after two blank lines. Nothing is drawn for an empty query. Count() and the
        /// point loop each run the query, so the source is enumerated twice.
        /// </summary>
        private void addChart(IQueryable<ChartData> dataList, string reportTitle, Document doc, string x_axis = "Priority", 
            string y_axis = "Ticket Count",
            SeriesChartType chartType=SeriesChartType.StackedColumn)
        {
            if (dataList.Count() > 0) {
                // The chart is rendered at 500 by 450 pixels and later scaled to half size in the
                // PDF, which keeps the text sharp for its printed size.
                Chart chart = new Chart() { Width = 500, Height = 450, RenderType = RenderType.ImageTag, 
                AntiAliasing=AntiAliasingStyles.All, TextAntiAliasingQuality=TextAntiAliasingQuality.High };
                chart.Titles.Add(reportTitle + " Chart");
                chart.Titles[0].Font = new System.Drawing.Font("Arial", 16);
                // The chart area and series are given empty names and afterwards accessed only by
                // index 0.
                chart.ChartAreas.Add("");
                chart.ChartAreas[0].AxisX.Title = x_axis;
                chart.ChartAreas[0].AxisY.Title = y_axis;
                chart.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("Arial", 12);
                chart.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("Arial", 12);
                chart.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("Arial", 10);
                // A -90 degree angle turns the category labels vertical, so long client or user
                // names do not overlap.
                chart.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
            
                chart.ChartAreas[0].BackColor = System.Drawing.Color.White;
                chart.Palette = ChartColorPalette.Bright;
                chart.Series.Add("");
                chart.Series[0].ChartType = chartType;
                foreach (ChartData row in dataList)
                    chart.Series[0].Points.AddXY(row.x_val, row.y_val);
                using (MemoryStream chartImage = new MemoryStream())
                {
                    chart.SaveImage(chartImage, System.Web.UI.DataVisualization.Charting.ChartImageFormat.Png);
                    iTextSharp.text.Image chartIMG = iTextSharp.text.Image.GetInstance(chartImage.GetBuffer());
                    // Draws the image at half its natural size, centered, with 10 points of space
                    // above it.
                    chartIMG.ScalePercent(50f);
                    chartIMG.Alignment = iTextSharp.text.Image.ALIGN_CENTER;
                    chartIMG.SpacingBefore = 10f;

                    doc.Add(new Phrase("\n"));
                    doc.Add(new Phrase("\n"));
                    doc.Add(chartIMG);
                }                
                // the fonts hold drawing resources
                chart.Titles[0].Font.Dispose();
                chart.ChartAreas[0].AxisX.TitleFont.Dispose();
                chart.ChartAreas[0].AxisY.TitleFont.Dispose();
                chart.ChartAreas[0].AxisX.LabelStyle.Font.Dispose();
            }
        }

        /// <summary>
        /// Counts issue-report rows per group for the chosen grouping: priority, client, project or
        /// assignee, with priority for any other value. Example: three rows with priorities High,
        /// High and Low give the points (High, 2) and (Low, 1). Rows with a null key form their own
        /// group.
        /// </summary>
        private void addReportChart(IEnumerable<IssueReportViewModel> dataList, string reportTitle, Document doc,string chartGrouping) {
            IQueryable<ChartData> query;
            string xAxis;
            switch(chartGrouping)
            {
                case HelpdeskConstants.PRIORITY:
                    query = from q in dataList.AsQueryable()
                        group q by q.priority
                        into grp
                        select new ChartData
                        {
                            x_val = grp.Key,
                            y_val = grp.Count()
                        };
                    xAxis = "Priority";
                    break;

                case HelpdeskConstants.CLIENT:
                    query = from q in dataList.AsQueryable()
                            group q by q.client_name
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Client";
                    break;

                case HelpdeskConstants.PROJECT:
                    query = from q in dataList.AsQueryable()
                            group q by q.project
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Project";
                    break;

                case HelpdeskConstants.ASSIGNEE:
                    query = from q in dataList.AsQueryable()
                            group q by q.assignedTo
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Assignee";
                    break;
                default:
                    query = from q in dataList.AsQueryable()
                            group q by q.priority
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Priority";
                    break;

            }          
            // Uses addChart's defaults: "Ticket Count" as the y-axis title and stacked columns.
            addChart(query, reportTitle, doc, xAxis);
        }

        /// <summary>
        /// Counts generic-report rows per priority or per category. Any grouping other than
        /// category falls back to priority.
        /// </summary>
        private void addReportChart(IEnumerable<GenericReportViewModel> dataList, string reportTitle, Document doc, string chartGrouping)
        {
            IQueryable<ChartData> query;
            string xAxis;
            switch (chartGrouping)
            {
                case HelpdeskConstants.PRIORITY:
                    query = from q in dataList.AsQueryable()
                            group q by q.priority
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Priority";
                    break;

                case HelpdeskConstants.CATEGORY:
                    query = from q in dataList.AsQueryable()
                            group q by q.category
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Category";
                    break;
                default:
                    query = from q in dataList.AsQueryable()
                            group q by q.priority
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Priority";
                    break;

            }
            addChart(query, reportTitle, doc,xAxis);
        }

        /// <summary>
        /// Plots the existing averages, one point per row, without any grouping. The label is
        /// user_name or category depending on the grouping, and the value is avg_rating converted
        /// to double. The default axis title is User.
        /// </summary>
        private void addReportChart(IEnumerable<AverageRatingsViewModel> dataList, string reportTitle, Document doc, string chartGrouping)
        {
            IQueryable<ChartData> query;
            string xAxis;
            switch(chartGrouping)
            {
                case HelpdeskConstants.ASSIGNEE:
                    query = from q in dataList.AsQueryable()
                            select new ChartData
                            {
                                x_val = q.user_name,
                                y_val = (double)q.avg_rating
                            };
                xAxis = "Assignee";
                    break;
                case HelpdeskConstants.REQUESTOR:
                    query = from q in dataList.AsQueryable()
                            select new ChartData
                            {
                                x_val = q.user_name,
                                y_val = (double)q.avg_rating
                            };
                    xAxis = "Requestor";
                    break;
                case HelpdeskConstants.CATEGORY:
                    query = from q in dataList.AsQueryable()
                            select new ChartData
                            {
                                x_val = q.category,
                                y_val = (double)q.avg_rating
                            };
                    xAxis = "Category";
                    break;
                default:
                    query = from q in dataList.AsQueryable()
                            select new ChartData
                            {
                                x_val = q.user_name,
                                y_val = (double)q.avg_rating
                            };
                    xAxis = "User";
                    break;
            }
            addChart(query, reportTitle, doc, xAxis, "Average Rating");
        }

        /// <summary>
        /// Ignores chartGrouping and always plots one point per user with that user's average first
        /// response time.
        /// </summary>
        private void addReportChart(IEnumerable<AverageResponseTimeViewModel> dataList, string reportTitle, Document doc, string chartGrouping)
        {
            var query = from q in dataList.AsQueryable()
                        select new ChartData
                        {
                            x_val = q.user_name,
                            y_val = (double)q.avg_first_response
                        };
            addChart(query, reportTitle, doc, "Username", "Average Response Time");
        }

        /// <summary>
        /// Counts SLA rows per priority, category or assignee (user_name). Any other grouping falls
        /// back to priority.
        /// </summary>
        private void addReportChart(IEnumerable<SLAComplianceReportViewModel> dataList, string reportTitle, Document doc, string chartGrouping)
        {
            IQueryable<ChartData> query;
            string xAxis;
            switch (chartGrouping)
            {
                case HelpdeskConstants.PRIORITY:
                    query = from q in dataList.AsQueryable()
                            group q by q.priority
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Priority";
                    break;
                case HelpdeskConstants.CATEGORY:
                    query = from q in dataList.AsQueryable()
                            group q by q.category
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Category";
                    break;
                case HelpdeskConstants.ASSIGNEE:
                    query = from q in dataList.AsQueryable()
                            group q by q.user_name
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Assignee";
                    break;

                default:
                    query = from q in dataList.AsQueryable()
                            group q by q.priority
                                into grp
                                select new ChartData
                                {
                                    x_val = grp.Key,
                                    y_val = grp.Count()
                                };
                    xAxis = "Priority";
                    break;

            }
            addChart(query, reportTitle, doc, xAxis);
        }

        /// <summary>
        /// Ignores chartGrouping. It always counts issues per status description and draws a pie,
        /// so each issue's status record must be loaded.
        /// </summary>
        private void addReportChart(IEnumerable<Issue> dataList, string reportTitle, Document doc, string chartGrouping)
        {
            var query = from q in dataList.AsQueryable()
                        group q by q.status.codeDesc
                            into grp
                            select new ChartData
                            {
                                x_val = grp.Key,
                                y_val = grp.Count()
                            };
            addChart(query, reportTitle, doc, "Status", "Issue Count", SeriesChartType.Pie);
        }
        #endregion
    }

}
