// Stand-in for the LiveCharts.Wpf package (with the LiveCharts core it brings), which is not
// served here: a chart control that keeps its series, axes and visual elements and draws nothing.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LiveCharts.Wpf;

namespace LiveCharts
{
    public enum AxisPosition
    {
        LeftBottom,
        RightTop
    }

    public class SeriesCollection : List<LineSeries>
    {
        public SeriesCollection()
        {
        }

        /// <summary>
        /// The configuration is ignored in this stub, unlike LiveCharts, which uses it as the
        /// mapper placing every point.
        /// </summary>
        public SeriesCollection(object configuration)
        {
        }
    }

    /// <summary>
    /// This is a plain list here, so adding values raises no change notice, unlike LiveCharts'
    /// ChartValues, which the chart watches in order to redraw.
    /// </summary>
    public class ChartValues<T> : List<T>
    {
    }

    public static class Extentions
    {
        public static ChartValues<T> AsChartValues<T>(this IEnumerable<T> values)
        {
            var chartValues = new ChartValues<T>();
            chartValues.AddRange(values);
            return chartValues;
        }
    }
}

namespace LiveCharts.Configurations
{
    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>()
        {
            return new CartesianMapper<T>();
        }
    }

    public class CartesianMapper<T>
    {
        /// <summary>
        /// The mapping function is dropped in this stub, unlike LiveCharts, which keeps it to place
        /// each point.
        /// </summary>
        public CartesianMapper<T> X(Func<T, double> predicate)
        {
            return this;
        }

        public CartesianMapper<T> Y(Func<T, double> predicate)
        {
            return this;
        }
    }
}

namespace LiveCharts.Wpf
{
    /// <summary>
    /// This stub draws nothing and only keeps its series, axes and visual elements, while the
    /// LiveCharts chart plots them.
    /// </summary>
    public class CartesianChart : Control
    {
        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(nameof(Series), typeof(SeriesCollection), typeof(CartesianChart));
        public static readonly DependencyProperty AxisYProperty = DependencyProperty.Register(nameof(AxisY), typeof(AxesCollection), typeof(CartesianChart));

        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public AxesCollection AxisY
        {
            get { return (AxesCollection)GetValue(AxisYProperty); }
            set { SetValue(AxisYProperty, value); }
        }

        public AxesCollection AxisX { get; } = new AxesCollection();

        public List<VisualElement> VisualElements { get; } = new List<VisualElement>();
    }

    public class AxesCollection : List<Axis>
    {
    }

    public class Axis : Control
    {
        public static readonly DependencyProperty LabelFormatterProperty = DependencyProperty.Register(nameof(LabelFormatter), typeof(Func<double, string>), typeof(Axis));

        public Func<double, string> LabelFormatter
        {
            get { return (Func<double, string>)GetValue(LabelFormatterProperty); }
            set { SetValue(LabelFormatterProperty, value); }
        }

        public string Title { get; set; }
        public double MinValue { get; set; } = double.NaN;
        public double MaxValue { get; set; } = double.NaN;
        public bool ShowLabels { get; set; } = true;
        public AxisPosition Position { get; set; }
        public Separator Separator { get; set; } = new Separator();
        public List<AxisSection> Sections { get; } = new List<AxisSection>();
    }

    public class Separator : FrameworkElement
    {
    }

    public class AxisSection
    {
        public double Value { get; set; }
        public double StrokeThickness { get; set; }
        public Brush Stroke { get; set; }
    }

    public class LineSeries : FrameworkElement
    {
        public string Title { get; set; }
        public System.Collections.IList Values { get; set; }
        public Brush Stroke { get; set; }
        public Brush Fill { get; set; }
        public double LineSmoothness { get; set; }
        public Geometry PointGeometry { get; set; }
        public int ScalesYAt { get; set; }
    }

    public class VisualElement : FrameworkElement
    {
        public double X { get; set; }
        public double Y { get; set; }
        public int AxisX { get; set; }
        public int AxisY { get; set; }
        public UIElement UIElement { get; set; }
    }
}
