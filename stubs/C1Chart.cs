// Stand-in for ComponentOne C1.WPF.C1Chart (not served by any package registry): only the members SyveDex uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    public enum ChartType { XYPlot }

    /// <summary>A series whose X and Y values are read from each item of the chart's ItemsSource.</summary>
    public class XYDataSeries
    {
        public XYDataSeries()
        {
            ConnectionStrokeThickness = 1;
        }

        public Binding XValueBinding { get; set; }
        public Binding ValueBinding { get; set; }
        public double ConnectionStrokeThickness { get; set; }
    }

    public class ChartData
    {
        readonly C1Chart owner;
        IEnumerable itemsSource;

        internal ChartData(C1Chart owner)
        {
            this.owner = owner;
            Children = new ObservableCollection<XYDataSeries>();
            Children.CollectionChanged += OnChanged;
        }

        public ObservableCollection<XYDataSeries> Children { get; private set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                var old = itemsSource as INotifyCollectionChanged;
                if (old != null)
                    old.CollectionChanged -= OnChanged;
                itemsSource = value;
                var now = value as INotifyCollectionChanged;
                if (now != null)
                    now.CollectionChanged += OnChanged;
                owner.Redraw();
            }
        }

        void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            owner.Redraw();
        }
    }

    public class Axis
    {
        readonly Action changed;
        double min = double.NaN, max = double.NaN;

        internal Axis(Action changed)
        {
            this.changed = changed;
        }

        /// <summary>Lower end of the axis; NaN (the default) scales to the data.</summary>
        public double Min
        {
            get { return min; }
            set { min = value; changed(); }
        }

        /// <summary>Upper end of the axis; NaN (the default) scales to the data.</summary>
        public double Max
        {
            get { return max; }
            set { max = value; changed(); }
        }
    }

    public class ChartView
    {
        internal ChartView(Action changed)
        {
            AxisY = new Axis(changed);
        }

        public Axis AxisY { get; private set; }
    }

    /// <summary>Draws each series as a line inside a frame, Y scaled by View.AxisY and X by the data range.</summary>
    public class C1Chart : FrameworkElement
    {
        static readonly Pen FramePen = new Pen(Brushes.Gray, 1);
        ChartType chartType;
        int updating;

        public C1Chart()
        {
            Data = new ChartData(this);
            View = new ChartView(Redraw);
        }

        public ChartData Data { get; private set; }
        public ChartView View { get; private set; }

        public ChartType ChartType
        {
            get { return chartType; }
            set { chartType = value; Redraw(); }
        }

        public void BeginUpdate()
        {
            updating++;
        }

        public void EndUpdate()
        {
            if (updating > 0)
                updating--;
            Redraw();
        }

        internal void Redraw()
        {
            if (updating == 0)
                InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            var plot = new Rect(50, 8, Math.Max(0, ActualWidth - 58), Math.Max(0, ActualHeight - 16));
            dc.DrawRectangle(Brushes.White, FramePen, plot);
            if (plot.Width < 1 || plot.Height < 1)
                return;

            var lines = new List<List<Point>>();
            double x0 = double.PositiveInfinity, x1 = double.NegativeInfinity;
            double y0 = double.PositiveInfinity, y1 = double.NegativeInfinity;
            foreach (XYDataSeries series in Data.Children)
            {
                List<Point> points = ReadPoints(series);
                lines.Add(points);
                foreach (Point p in points)
                {
                    x0 = Math.Min(x0, p.X); x1 = Math.Max(x1, p.X);
                    y0 = Math.Min(y0, p.Y); y1 = Math.Max(y1, p.Y);
                }
            }
            double ymin = View.AxisY.Min, ymax = View.AxisY.Max;
            if (!(ymax > ymin))
            {
                ymin = y0;
                ymax = y1;
            }
            if (!(ymax > ymin))
            {
                ymin = y0 <= y1 ? y0 - 1 : 0;
                ymax = ymin + 2;
            }
            if (!(x1 > x0))
            {
                x0 = x0 <= x1 ? x0 - 1 : 0;
                x1 = x0 + 2;
            }

            C1Render.Text(dc, this, C1Render.Format(ymax), new Point(plot.Left - 4, plot.Top), 11, Brushes.Black, 1, 0);
            C1Render.Text(dc, this, C1Render.Format(ymin), new Point(plot.Left - 4, plot.Bottom), 11, Brushes.Black, 1, 1);

            dc.PushClip(new RectangleGeometry(plot));
            for (int i = 0; i < lines.Count; i++)
            {
                List<Point> points = lines[i];
                if (points.Count < 2)
                    continue;
                var geometry = new StreamGeometry();
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    for (int j = 0; j < points.Count; j++)
                    {
                        var p = new Point(plot.Left + (points[j].X - x0) / (x1 - x0) * plot.Width,
                                          plot.Bottom - (points[j].Y - ymin) / (ymax - ymin) * plot.Height);
                        if (j == 0)
                            ctx.BeginFigure(p, false, false);
                        else
                            ctx.LineTo(p, true, true);
                    }
                }
                geometry.Freeze();
                dc.DrawGeometry(null, new Pen(Brushes.RoyalBlue, Data.Children[i].ConnectionStrokeThickness), geometry);
            }
            dc.Pop();
        }

        List<Point> ReadPoints(XYDataSeries series)
        {
            var points = new List<Point>();
            if (Data.ItemsSource == null)
                return points;
            foreach (object item in Data.ItemsSource)
            {
                double x = ReadValue(item, series.XValueBinding);
                double y = ReadValue(item, series.ValueBinding);
                if (!double.IsNaN(x) && !double.IsInfinity(x) && !double.IsNaN(y) && !double.IsInfinity(y))
                    points.Add(new Point(x, y));
            }
            return points;
        }

        /// <summary>Reads the property named by the binding's path from the item; NaN if it is missing or not a number.</summary>
        static double ReadValue(object item, Binding binding)
        {
            if (item == null || binding == null || binding.Path == null)
                return double.NaN;
            var property = item.GetType().GetProperty(binding.Path.Path);
            object value = property != null ? property.GetValue(item, null) : null;
            if (value is double)
                return (double)value;
            double result;
            if (value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture),
                    NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            return double.NaN;
        }
    }
}
