// Stand-in for Visifire.Charts (chart renderer): the chart QuestionStatisticsView and
// HomeWorkCheckQuestionStatisticsHistogramView show and the series/points their view-models fill.
// It keeps the data and draws nothing.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Visifire.Charts
{
    public class Chart : Control
    {
        public Collection<DataSeries> Series { get; } = new Collection<DataSeries>();
        public Collection<Title> Titles { get; } = new Collection<Title>();
        public bool AnimationEnabled { get; set; }
        public bool ThemeEnabled { get; set; }
        public bool View3D { get; set; }
    }

    public class Title
    {
        public string Text { get; set; }
    }

    public class DataSeries
    {
        public RenderAs RenderAs { get; set; }
        public string Name { get; set; }
        public Collection<DataPoint> DataPoints { get; } = new Collection<DataPoint>();
    }

    public class DataPoint
    {
        public string AxisXLabel { get; set; }
        public double YValue { get; set; }
    }

    public enum RenderAs
    {
        Column
    }
}
