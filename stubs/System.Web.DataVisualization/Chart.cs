// Stand-in for System.Web.UI.DataVisualization.Charting.Chart (System.Web.DataVisualization), which Mono lacks:
// SaveImage draws the first chart area's series as a bar, stacked-column or pie chart with System.Drawing.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;

namespace System.Web.UI.DataVisualization.Charting
{
    public class Chart
    {
        private static readonly Color[] brightColors =
        {
            Color.Green, Color.Blue, Color.Purple, Color.Lime, Color.Fuchsia, Color.Teal, Color.Yellow,
            Color.Gray, Color.Aqua, Color.Navy, Color.Maroon, Color.Red, Color.Olive, Color.Silver, Color.Tomato
        };

        public Chart()
        {
            Width = 300;
            Height = 300;
            Titles = new TitleCollection();
            ChartAreas = new ChartAreaCollection();
            Series = new SeriesCollection();
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public RenderType RenderType { get; set; }
        public AntiAliasingStyles AntiAliasing { get; set; }
        public TextAntiAliasingQuality TextAntiAliasingQuality { get; set; }
        public ChartColorPalette Palette { get; set; }
        public TitleCollection Titles { get; private set; }
        public ChartAreaCollection ChartAreas { get; private set; }
        public SeriesCollection Series { get; private set; }

        public void SaveImage(Stream imageStream, ChartImageFormat format)
        {
            using (var bitmap = new Bitmap(Width, Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.SmoothingMode = (AntiAliasing & AntiAliasingStyles.Graphics) != 0 ? SmoothingMode.AntiAlias : SmoothingMode.None;
                    g.TextRenderingHint = (AntiAliasing & AntiAliasingStyles.Text) == 0 ? TextRenderingHint.SingleBitPerPixelGridFit
                        : TextAntiAliasingQuality == TextAntiAliasingQuality.High ? TextRenderingHint.AntiAlias : TextRenderingHint.AntiAliasGridFit;
                    g.Clear(Color.White);
                    Draw(g);
                }
                bitmap.Save(imageStream, ImageFormat.Png);
            }
        }

        private Color ColorAt(int index)
        {
            return Palette == ChartColorPalette.None ? Color.SteelBlue : brightColors[index % brightColors.Length];
        }

        private static Font FontOr(Font font, float size)
        {
            return font ?? new Font(FontFamily.GenericSansSerif, size);
        }

        private void Draw(Graphics g)
        {
            var plot = new RectangleF(10, 10, Width - 20, Height - 20);
            foreach (Title title in Titles)
            {
                Font font = FontOr(title.Font, 12);
                SizeF size = g.MeasureString(title.Text ?? "", font, (int)plot.Width);
                g.DrawString(title.Text ?? "", font, Brushes.Black, new RectangleF(plot.X, plot.Y, plot.Width, size.Height),
                    new StringFormat { Alignment = StringAlignment.Center });
                plot.Y += size.Height + 4;
                plot.Height -= size.Height + 4;
            }

            ChartArea area = ChartAreas.Count > 0 ? ChartAreas[0] : new ChartArea();
            using (var back = new SolidBrush(area.BackColor))
                g.FillRectangle(back, plot);

            if (Series.Count == 0 || plot.Width <= 0 || plot.Height <= 0)
                return;
            if (Series[0].ChartType == SeriesChartType.Pie)
                DrawPie(g, plot, Series[0]);
            else
                DrawBars(g, plot, area, Series[0].ChartType == SeriesChartType.Bar);
        }

        private void DrawPie(Graphics g, RectangleF plot, Series series)
        {
            var points = series.Points.Where(p => p.YValue > 0).ToList();
            double total = points.Sum(p => p.YValue);
            Font font = FontOr(null, 9);

            // legend on the right: a swatch and "label (value)" per slice
            float legendWidth = points.Count == 0 ? 0
                : Math.Min(plot.Width / 2, points.Max(p => g.MeasureString(LegendText(p), font).Width) + 20);
            float lineHeight = font.GetHeight(g) + 2;
            for (int i = 0; i < points.Count; i++)
            {
                float y = plot.Y + 10 + i * lineHeight;
                using (var brush = new SolidBrush(ColorAt(i)))
                    g.FillRectangle(brush, plot.Right - legendWidth, y + 2, 10, lineHeight - 6);
                g.DrawString(LegendText(points[i]), font, Brushes.Black, plot.Right - legendWidth + 14, y);
            }

            float diameter = Math.Min(plot.Width - legendWidth - 20, plot.Height - 20);
            if (diameter <= 0)
                return;
            var circle = new RectangleF(plot.X + (plot.Width - legendWidth - diameter) / 2, plot.Y + (plot.Height - diameter) / 2, diameter, diameter);
            float start = -90;
            for (int i = 0; i < points.Count; i++)
            {
                float sweep = (float)(360 * points[i].YValue / total);
                using (var brush = new SolidBrush(ColorAt(i)))
                    g.FillPie(brush, circle.X, circle.Y, circle.Width, circle.Height, start, sweep);
                g.DrawPie(Pens.White, circle.X, circle.Y, circle.Width, circle.Height, start, sweep);
                start += sweep;
            }
            g.DrawEllipse(Pens.Gray, circle);
        }

        private static string LegendText(DataPoint point)
        {
            return point.AxisLabel + " (" + point.YValue + ")";
        }

        // Bar: categories on the vertical axis, bars to the right. StackedColumn: categories along the bottom,
        // each category's series stacked upwards.
        private void DrawBars(Graphics g, RectangleF plot, ChartArea area, bool horizontal)
        {
            var categories = Series.SelectMany(s => s.Points).Select(p => p.AxisLabel).Distinct().ToList();
            if (categories.Count == 0)
                return;
            var totals = categories.Select(c => Series.Sum(s => s.Points.Where(p => p.AxisLabel == c).Sum(p => Math.Max(p.YValue, 0)))).ToList();
            double lowest = Math.Min(0, Series.SelectMany(s => s.Points).Min(p => p.YValue));
            double step = NiceStep(Math.Max(totals.Max(), 0) - lowest);
            double min = Math.Floor(lowest / step) * step;
            double max = Math.Max(Math.Ceiling(totals.Max() / step) * step, min + step);

            Font labelFont = FontOr(area.AxisX.LabelStyle.Font, 8);
            Font valueFont = FontOr(area.AxisY.LabelStyle.Font, 8);
            Font xTitleFont = FontOr(area.AxisX.TitleFont, 9);
            Font yTitleFont = FontOr(area.AxisY.TitleFont, 9);
            var ticks = new List<double>();
            for (double v = min; v <= max + step / 2; v += step)
                ticks.Add(v);

            // room for labels: the category labels turn by LabelStyle.Angle
            double angle = area.AxisX.LabelStyle.Angle * Math.PI / 180;
            var labelBoxes = categories.Select(c =>
            {
                SizeF s = g.MeasureString(c, labelFont);
                return new SizeF((float)(Math.Abs(s.Width * Math.Cos(angle)) + Math.Abs(s.Height * Math.Sin(angle))),
                                 (float)(Math.Abs(s.Width * Math.Sin(angle)) + Math.Abs(s.Height * Math.Cos(angle))));
            }).ToList();
            float tickWidth = ticks.Max(t => g.MeasureString(FormatTick(t), valueFont).Width);
            float tickHeight = valueFont.GetHeight(g);
            float xTitleHeight = string.IsNullOrEmpty(area.AxisX.Title) ? 0 : xTitleFont.GetHeight(g) + 4;
            float yTitleHeight = string.IsNullOrEmpty(area.AxisY.Title) ? 0 : yTitleFont.GetHeight(g) + 4;

            // the category axis's title and labels, then the value axis's, take room from the plot
            float left = plot.X + (horizontal ? xTitleHeight + labelBoxes.Max(b => b.Width) : yTitleHeight + tickWidth) + 6;
            float bottom = plot.Bottom - (horizontal ? yTitleHeight + tickHeight : xTitleHeight + labelBoxes.Max(b => b.Height)) - 6;
            var inner = new RectangleF(left, plot.Y + 6, plot.Right - 14 - left, bottom - plot.Y - 6);
            if (inner.Width <= 0 || inner.Height <= 0)
                return;

            float valueLength = horizontal ? inner.Width : inner.Height;
            Func<double, float> scale = v => (float)((v - min) / (max - min) * valueLength);

            // value axis: grid lines and tick labels
            foreach (double t in ticks)
            {
                float p = scale(t);
                if (horizontal)
                {
                    g.DrawLine(Pens.LightGray, inner.X + p, inner.Y, inner.X + p, inner.Bottom);
                    DrawCentered(g, FormatTick(t), valueFont, inner.X + p, inner.Bottom + 3 + tickHeight / 2, 0);
                }
                else
                {
                    g.DrawLine(Pens.LightGray, inner.X, inner.Bottom - p, inner.Right, inner.Bottom - p);
                    DrawCentered(g, FormatTick(t), valueFont, inner.X - 3 - tickWidth / 2, inner.Bottom - p, 0);
                }
            }

            // bars, and the category labels
            float band = (horizontal ? inner.Height : inner.Width) / categories.Count;
            float zero = scale(0);
            for (int c = 0; c < categories.Count; c++)
            {
                float bandStart = c * band + band * 0.15f;
                float positive = zero, negative = zero;
                for (int s = 0; s < Series.Count; s++)
                {
                    foreach (DataPoint point in Series[s].Points.Where(p => p.AxisLabel == categories[c]))
                    {
                        float length = (float)(Math.Abs(point.YValue) / (max - min) * valueLength);
                        float from = point.YValue >= 0 ? positive : negative - length;
                        if (point.YValue >= 0) positive += length; else negative -= length;
                        RectangleF bar = horizontal
                            ? new RectangleF(inner.X + from, inner.Y + bandStart, length, band * 0.7f)
                            : new RectangleF(inner.X + bandStart, inner.Bottom - from - length, band * 0.7f, length);
                        using (var brush = new SolidBrush(ColorAt(s)))
                            g.FillRectangle(brush, bar);
                    }
                }
                float mid = c * band + band / 2;
                if (horizontal)
                    DrawCentered(g, categories[c], labelFont, inner.X - 3 - labelBoxes[c].Width / 2, inner.Y + mid, area.AxisX.LabelStyle.Angle);
                else
                    DrawCentered(g, categories[c], labelFont, inner.X + mid, inner.Bottom + 3 + labelBoxes[c].Height / 2, area.AxisX.LabelStyle.Angle);
            }

            g.DrawLine(Pens.Black, inner.X, inner.Y, inner.X, inner.Bottom);
            g.DrawLine(Pens.Black, inner.X, inner.Bottom, inner.Right, inner.Bottom);

            // axis titles: the vertical one reads upwards
            if (xTitleHeight > 0)
            {
                if (horizontal)
                    DrawCentered(g, area.AxisX.Title, xTitleFont, plot.X + xTitleHeight / 2, inner.Y + inner.Height / 2, -90);
                else
                    DrawCentered(g, area.AxisX.Title, xTitleFont, inner.X + inner.Width / 2, plot.Bottom - xTitleHeight / 2, 0);
            }
            if (yTitleHeight > 0)
            {
                if (horizontal)
                    DrawCentered(g, area.AxisY.Title, yTitleFont, inner.X + inner.Width / 2, plot.Bottom - yTitleHeight / 2, 0);
                else
                    DrawCentered(g, area.AxisY.Title, yTitleFont, plot.X + yTitleHeight / 2, inner.Y + inner.Height / 2, -90);
            }
        }

        private static double NiceStep(double range)
        {
            if (range <= 0)
                return 1;
            double rough = range / 5;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            foreach (double factor in new[] { 1.0, 2.0, 5.0 })
                if (factor * magnitude >= rough)
                    return factor * magnitude;
            return 10 * magnitude;
        }

        private static string FormatTick(double value)
        {
            return value.ToString("0.##");
        }

        private static void DrawCentered(Graphics g, string text, Font font, float x, float y, float angle)
        {
            GraphicsState state = g.Save();
            g.TranslateTransform(x, y);
            g.RotateTransform(angle);
            g.DrawString(text, font, Brushes.Black, 0, 0, new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
            g.Restore(state);
        }
    }
}
