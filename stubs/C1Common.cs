// Stand-in for the shared part of ComponentOne C1.WPF (not served by any package registry): the XAML
// namespace mapping used by Chart.xaml and Meter.xaml, and a drawing helper for the chart and gauge.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF")]
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.C1Chart")]
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.Gauge")]

namespace C1.WPF
{
    /// <summary>Text drawing shared by the chart and gauge stand-ins.</summary>
    public static class C1Render
    {
        static readonly Typeface Face = new Typeface("Segoe UI");

        /// <summary>Draws text anchored at p; ax and ay give the anchor as a fraction of the text size.</summary>
        internal static void Text(DrawingContext dc, Visual owner, string text, Point p, double size,
            Brush brush, double ax, double ay)
        {
            var ft = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Face,
                size, brush, VisualTreeHelper.GetDpi(owner).PixelsPerDip);
            dc.DrawText(ft, new Point(p.X - ft.Width * ax, p.Y - ft.Height * ay));
        }

        internal static string Format(double value)
        {
            return Math.Round(value, 6).ToString("0.####", CultureInfo.CurrentCulture);
        }
    }
}
