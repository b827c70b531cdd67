// Stand-in for the chart model of System.Web.DataVisualization (System.Web.UI.DataVisualization.Charting), which Mono lacks:
// the enums, titles, chart areas, axes, series and points that PrintHelper.addChart sets.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum RenderType { ImageTag }

    [Flags]
    public enum AntiAliasingStyles { None = 0, Text = 1, Graphics = 2, All = Text | Graphics }

    public enum TextAntiAliasingQuality { Normal, High }

    public enum ChartColorPalette { None, Bright }

    public enum SeriesChartType { Bar, StackedColumn, Pie }

    public enum ChartImageFormat { Png }

    public class Title
    {
        public string Text { get; set; }
        public Font Font { get; set; }
    }

    public class TitleCollection : Collection<Title>
    {
        public Title Add(string text)
        {
            var title = new Title { Text = text };
            Add(title);
            return title;
        }
    }

    public class LabelStyle
    {
        public Font Font { get; set; }
        /// <summary>Rotation of the labels in degrees, -90 to 90.</summary>
        public int Angle { get; set; }
    }

    public class Axis
    {
        public Axis()
        {
            LabelStyle = new LabelStyle();
        }

        public string Title { get; set; }
        public Font TitleFont { get; set; }
        public LabelStyle LabelStyle { get; set; }
    }

    public class ChartArea
    {
        public ChartArea()
        {
            AxisX = new Axis();
            AxisY = new Axis();
            BackColor = Color.White;
        }

        public string Name { get; set; }
        public Axis AxisX { get; set; }
        public Axis AxisY { get; set; }
        public Color BackColor { get; set; }
    }

    public class ChartAreaCollection : Collection<ChartArea>
    {
        public ChartArea Add(string name)
        {
            var area = new ChartArea { Name = name };
            Add(area);
            return area;
        }
    }

    public class DataPoint
    {
        /// <summary>The category the point belongs to, as its label.</summary>
        public string AxisLabel { get; set; }
        public double YValue { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        public int AddXY(object xValue, double yValue)
        {
            Add(new DataPoint { AxisLabel = Convert.ToString(xValue), YValue = yValue });
            return Count - 1;
        }
    }

    public class Series
    {
        public Series()
        {
            Points = new DataPointCollection();
            ChartType = SeriesChartType.StackedColumn;
        }

        public string Name { get; set; }
        public SeriesChartType ChartType { get; set; }
        public DataPointCollection Points { get; private set; }
    }

    public class SeriesCollection : Collection<Series>
    {
        public Series Add(string name)
        {
            var series = new Series { Name = name };
            Add(series);
            return series;
        }
    }
}
