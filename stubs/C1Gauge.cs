// Stand-in for ComponentOne C1.WPF.Gauge (not served by any package registry): only the members SyveDex uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace C1.WPF.Gauge
{
    /// <summary>
    /// A round gauge: a 270 degree arc from Minimum to Maximum with the ranges, marks and labels
    /// given as XAML content, and a needle at Value (clamped to the arc).
    /// </summary>
    [ContentProperty("Items")]
    public class C1RadialGauge : FrameworkElement
    {
        const double StartAngle = 135, SweepAngle = 270;

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum",
            typeof(double), typeof(C1RadialGauge), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum",
            typeof(double), typeof(C1RadialGauge), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(double), typeof(C1RadialGauge), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        readonly ItemCollection items;

        public C1RadialGauge()
        {
            items = new ItemCollection(this);
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>The C1GaugeRange, C1GaugeMark and C1GaugeLabel elements (logical children, so they inherit DataContext).</summary>
        public Collection<FrameworkElement> Items
        {
            get { return items; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return items.GetEnumerator(); }
        }

        /// <summary>Property-changed callback of the gauge parts: redraws the gauge that holds them.</summary>
        internal static void PartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = LogicalTreeHelper.GetParent(d) as C1RadialGauge;
            if (gauge != null)
                gauge.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            double r = Math.Min(ActualWidth, ActualHeight) / 2 - 4;
            if (r < 10)
                return;
            var c = new Point(ActualWidth / 2, ActualHeight / 2);
            double min = Minimum, max = Maximum;
            dc.DrawEllipse(Brushes.WhiteSmoke, new Pen(Brushes.Gray, 1), c, r, r);
            DrawArc(dc, c, r * 0.85, 0, 1, new Pen(Brushes.LightGray, r * 0.04));

            var tickPen = new Pen(Brushes.DimGray, Math.Max(1, r * 0.015));
            foreach (FrameworkElement item in items)
            {
                var range = item as C1GaugeRange;
                if (range != null && range.Fill != null)
                    DrawArc(dc, c, r * 0.85, Fraction(range.From), Fraction(range.To), new Pen(range.Fill, r * 0.1));
                var mark = item as C1GaugeMark;
                if (mark != null)
                {
                    foreach (double v in Steps(min, max, mark.Interval))
                        dc.DrawLine(tickPen, At(c, r * 0.72, Fraction(v)), At(c, r * 0.95, Fraction(v)));
                }
                var label = item as C1GaugeLabel;
                if (label != null)
                {
                    foreach (double v in Steps(min, max, label.Interval))
                        C1Render.Text(dc, this, C1Render.Format(v), At(c, r * 0.56, Fraction(v)),
                            Math.Max(8, r * 0.1), Brushes.Black, 0.5, 0.5);
                }
            }

            dc.DrawLine(new Pen(Brushes.Firebrick, Math.Max(2, r * 0.03)), c, At(c, r * 0.8, Fraction(Value)));
            dc.DrawEllipse(Brushes.DimGray, null, c, r * 0.06, r * 0.06);
        }

        /// <summary>Position of v on the arc from 0 (Minimum) to 1 (Maximum), clamped; 0 when undefined.</summary>
        double Fraction(double v)
        {
            double f = (v - Minimum) / (Maximum - Minimum);
            if (double.IsNaN(f) || !(Maximum > Minimum))
                return 0;
            return Math.Max(0, Math.Min(1, f));
        }

        static List<double> Steps(double min, double max, double interval)
        {
            var steps = new List<double>();
            if (!(interval > 0) || !(max > min) || (max - min) / interval > 1000)
                return steps;
            int count = (int)Math.Floor((max - min) / interval + 1e-9);
            for (int i = 0; i <= count; i++)
                steps.Add(min + i * interval);
            return steps;
        }

        static Point At(Point c, double radius, double fraction)
        {
            double a = (StartAngle + SweepAngle * fraction) * Math.PI / 180;
            return new Point(c.X + radius * Math.Cos(a), c.Y + radius * Math.Sin(a));
        }

        static void DrawArc(DrawingContext dc, Point c, double radius, double from, double to, Pen pen)
        {
            double f0 = Math.Min(from, to), f1 = Math.Max(from, to);
            if (f1 - f0 < 1e-6)
                return;
            var geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(At(c, radius, f0), false, false);
                ctx.ArcTo(At(c, radius, f1), new Size(radius, radius), 0, (f1 - f0) * SweepAngle > 180,
                    SweepDirection.Clockwise, true, false);
            }
            geometry.Freeze();
            dc.DrawGeometry(null, pen, geometry);
        }

        /// <summary>Keeps the parts as logical children of the gauge and redraws when one is added.</summary>
        sealed class ItemCollection : Collection<FrameworkElement>
        {
            readonly C1RadialGauge owner;

            public ItemCollection(C1RadialGauge owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, FrameworkElement item)
            {
                base.InsertItem(index, item);
                owner.AddLogicalChild(item);
                owner.InvalidateVisual();
            }
        }
    }

    /// <summary>A coloured band of the arc from From to To.</summary>
    public class C1GaugeRange : FrameworkElement
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From",
            typeof(double), typeof(C1GaugeRange), new PropertyMetadata(0.0, C1RadialGauge.PartChanged));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To",
            typeof(double), typeof(C1GaugeRange), new PropertyMetadata(0.0, C1RadialGauge.PartChanged));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill",
            typeof(Brush), typeof(C1GaugeRange), new PropertyMetadata(null, C1RadialGauge.PartChanged));

        public double From
        {
            get { return (double)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public double To
        {
            get { return (double)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }
    }

    /// <summary>Tick marks every Interval, starting at Minimum.</summary>
    public class C1GaugeMark : FrameworkElement
    {
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval",
            typeof(double), typeof(C1GaugeMark), new PropertyMetadata(10.0, C1RadialGauge.PartChanged));

        public double Interval
        {
            get { return (double)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }
    }

    /// <summary>Numeric labels every Interval, starting at Minimum.</summary>
    public class C1GaugeLabel : FrameworkElement
    {
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval",
            typeof(double), typeof(C1GaugeLabel), new PropertyMetadata(10.0, C1RadialGauge.PartChanged));

        public double Interval
        {
            get { return (double)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }
    }
}
