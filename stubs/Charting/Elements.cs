// Part of the stand-in for the WinForms chart library (see Chart.cs): the chart's elements,
// holding only the settings that SYRINEX sets and the renderer reads.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum AntiAliasingStyles { All }
    public enum TextAntiAliasingQuality { High }
    public enum ChartDashStyle { Solid }
    public enum SeriesChartType { Line }
    public enum ChartValueType { String }
    public enum MarkerStyle { None, Circle }
    public enum Docking { Top, Bottom }
    public enum DateTimeIntervalType { Days }
    public enum IntervalAutoMode { FixedCount }
    public enum AxisName { X, Y }
    public enum ChartImageFormat { Png }

    public abstract class ChartNamedElement
    {
        public string Name { get; set; }
    }

    /// <summary>A list whose elements can also be found by name.</summary>
    public class NamedElementCollection<T> : Collection<T> where T : ChartNamedElement
    {
        public T this[string name]
        {
            get
            {
                foreach (T element in this)
                    if (element.Name == name)
                        return element;
                throw new ArgumentException("No chart element is named " + name + ".");
            }
        }
    }

    public class Title : ChartNamedElement
    {
        public string Text { get; set; }
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.Empty;
        public Docking Docking { get; set; } = Docking.Top;
        public Font Font { get; set; }
        public ContentAlignment Alignment { get; set; } = ContentAlignment.MiddleCenter;
    }

    public class Legend : ChartNamedElement
    {
        public Docking Docking { get; set; } = Docking.Bottom;
    }

    public class PointStyle
    {
        public int BorderWidth { get; set; }
        public MarkerStyle MarkerStyle { get; set; }
        public Color Color { get; set; }
    }

    public class DataPoint
    {
        internal string XLabel;
        public double[] YValues { get; set; }
        public bool IsEmpty { get; set; }
        public string Label { get; set; }
    }

    /// <summary>Points stand at positions 1, 2, 3 and so on; their x values are only labels.</summary>
    public class DataPointCollection : Collection<DataPoint>
    {
        public void DataBindXY(string[] xValues, double[] yValues)
        {
            Clear();
            for (int i = 0; i < yValues.Length; i++)
                AddXY(xValues[i], yValues[i]);
        }

        public void AddY(double yValue)
        {
            AddXY(null, yValue);
        }

        public void AddXY(string xValue, double yValue)
        {
            Add(new DataPoint { XLabel = xValue, YValues = new[] { yValue } });
        }
    }

    public class Series : ChartNamedElement
    {
        public Color Color { get; set; } = Color.Blue;
        public int BorderWidth { get; set; } = 1;
        public ChartDashStyle BorderDashStyle { get; set; }
        public SeriesChartType ChartType { get; set; }
        public ChartValueType XValueType { get; set; }
        public int MarkerSize { get; set; } = 5;
        public MarkerStyle MarkerStyle { get; set; }
        public Color MarkerBorderColor { get; set; }
        public int MarkerBorderWidth { get; set; }
        public PointStyle EmptyPointStyle { get; } = new PointStyle();
        public DataPointCollection Points { get; } = new DataPointCollection();
        public bool Enabled { get; set; } = true;
        public bool IsVisibleInLegend { get; set; } = true;
        public bool IsValueShownAsLabel { get; set; }
    }

    public class TickMark
    {
        public bool Enabled { get; set; } = true;
    }

    public class Grid
    {
        public Color LineColor { get; set; } = Color.Black;
        public bool Enabled { get; set; }
    }

    public class LabelStyle
    {
        public Font Font { get; set; }
        public string Format { get; set; } = "";
    }

    public class AxisScaleView
    {
        internal bool IsZoomed;
        internal double ViewMinimum, ViewMaximum;

        public void Zoom(double viewStart, double viewEnd)
        {
            ViewMinimum = viewStart;
            ViewMaximum = viewEnd;
            IsZoomed = true;
        }

        public void ZoomReset()
        {
            IsZoomed = false;
        }
    }

    public class AxisScrollBar
    {
        public bool Enabled { get; set; }
    }

    public class Axis
    {
        private double minimum = double.NaN, maximum = double.NaN;
        // The range last drawn and where it lies in pixels, set by the renderer.
        internal double DrawnMinimum = double.NaN, DrawnMaximum = double.NaN;
        internal float PixelStart, PixelLength;

        public TickMark MajorTickMark { get; } = new TickMark();
        public TickMark MinorTickMark { get; } = new TickMark { Enabled = false };
        public bool IsLabelAutoFit { get; set; }
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public DateTimeIntervalType IntervalOffsetType { get; set; }
        public IntervalAutoMode IntervalAutoMode { get; set; }
        /// <summary>Points between x labels; 0 lets the renderer choose.</summary>
        public double Interval { get; set; }
        public Grid MajorGrid { get; } = new Grid { Enabled = true };
        public Grid MinorGrid { get; } = new Grid();
        public bool IsMarginVisible { get; set; }
        public AxisScaleView ScaleView { get; } = new AxisScaleView();
        public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();
        /// <summary>Where the other axis crosses this one; NaN puts it at this axis' minimum.</summary>
        public double Crossing { get; set; } = double.NaN;
        public bool IsMarksNextToAxis { get; set; }

        /// <summary>The set minimum, or while left on automatic, the one last drawn.</summary>
        public double Minimum
        {
            get { return double.IsNaN(minimum) ? DrawnMinimum : minimum; }
            set { minimum = value; }
        }

        public double Maximum
        {
            get { return double.IsNaN(maximum) ? DrawnMaximum : maximum; }
            set { maximum = value; }
        }

        internal bool IsMinimumSet { get { return !double.IsNaN(minimum); } }
        internal bool IsMaximumSet { get { return !double.IsNaN(maximum); } }

        /// <summary>The pixel of a value: rightward on a horizontal axis, upward on a vertical one.</summary>
        internal float ToPixel(double value)
        {
            return PixelStart + (float)((value - DrawnMinimum) / (DrawnMaximum - DrawnMinimum)) * PixelLength;
        }
    }

    public class ChartArea
    {
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public class BorderSkin
    {
        public ChartDashStyle BorderDashStyle { get; set; }
        public Color BorderColor { get; set; }
        public int BorderWidth { get; set; }
    }

    public class ChartGraphics
    {
        private readonly ChartArea area;
        private readonly Size size;

        internal ChartGraphics(Graphics graphics, ChartArea area, Size size)
        {
            Graphics = graphics;
            this.area = area;
            this.size = size;
        }

        public Graphics Graphics { get; }

        /// <summary>A value's place on an axis, in percent of the chart's width or height.
        /// The stand-in draws one chart area, so the area's name is not looked at.</summary>
        public double GetPositionFromAxis(string chartAreaName, AxisName axis, double axisValue)
        {
            return axis == AxisName.X ? area.AxisX.ToPixel(axisValue) * 100.0 / size.Width
                                      : area.AxisY.ToPixel(axisValue) * 100.0 / size.Height;
        }

        /// <summary>Turns a rectangle in percent of the chart into pixels.</summary>
        public RectangleF GetAbsoluteRectangle(RectangleF rectangle)
        {
            float w = size.Width / 100f, h = size.Height / 100f;
            return new RectangleF(rectangle.X * w, rectangle.Y * h, rectangle.Width * w, rectangle.Height * h);
        }
    }

    public class ChartPaintEventArgs : EventArgs
    {
        internal ChartPaintEventArgs(ChartGraphics chartGraphics)
        {
            ChartGraphics = chartGraphics;
        }

        public ChartGraphics ChartGraphics { get; }
    }
}
