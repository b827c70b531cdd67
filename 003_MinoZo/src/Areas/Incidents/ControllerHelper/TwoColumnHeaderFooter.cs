using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Helpdesk.WebUI.Areas.Incidents.ControllerHelper
{
    /// <summary>
    /// Draws on every page of a PrintHelper PDF a header of two columns, the logo on the left and the title
    /// on the right, and a footer with the page number.
    /// </summary>
    public class TwoColumnHeaderFooter : PdfPageEventHelper
    {
        public Font HeaderFont { get; set; }
        public string logoFileName { get; set; }
        public string Title { get; set; }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            Font font = HeaderFont ?? FontFactory.GetFont("Courier-Bold", 10, Font.BOLD);
            Rectangle page = document.PageSize;

            PdfPTable header = new PdfPTable(2);
            header.TotalWidth = page.Width - document.LeftMargin - document.RightMargin;
            PdfPCell logoCell = new PdfPCell(new Phrase(""));
            if (!string.IsNullOrEmpty(logoFileName) && File.Exists(logoFileName))
            {
                Image logo = Image.GetInstance(logoFileName);
                logo.ScaleToFit(header.TotalWidth / 2, 20);
                logoCell = new PdfPCell(logo, false);
            }
            logoCell.Border = Rectangle.NO_BORDER;
            header.AddCell(logoCell);
            PdfPCell titleCell = new PdfPCell(new Phrase(Title ?? "", font));
            titleCell.Border = Rectangle.NO_BORDER;
            titleCell.HorizontalAlignment = Element.ALIGN_RIGHT;
            header.AddCell(titleCell);
            header.WriteSelectedRows(0, -1, document.LeftMargin, page.Height - 2, writer.DirectContent);

            ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_CENTER,
                new Phrase("Page " + writer.PageNumber, font), page.Width / 2, 2, 0);
        }
    }

    /// <summary>
    /// One answer of a survey question in the survey report: how many gave it, out of how many, as a percentage.
    /// </summary>
    public class SurveyData
    {
        public string answer { get; set; }
        public int number_ans { get; set; }
        public double percent { get; set; }
        public int total_count { get; set; }
    }

    /// <summary>
    /// One point of a report chart: the label on the x axis and its value.
    /// </summary>
    public class ChartData
    {
        public string x_val { get; set; }
        public double y_val { get; set; }
    }
}
