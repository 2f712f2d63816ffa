/*
 * Gauge sub-window whose DisplayPoint and Interval are written by DisplaySetting when the scale is
 * applied. The second constructor binds the given object as DataContext. On resize, the control
 * walks up the logical tree to the nearest UserControl ancestor and casts it to DisplayComponent.
 * It resets that component's three rows to 1:4:1 star heights and sets the value text's font size
 * to its height minus 8.
 */
using C1.WPF.Gauge;
using SyveDex.Entities;
using SyveDex.Utilities;
using log4net;
using System;
using System.Reflection;

using System.Windows;
using System.Windows.Controls;


namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// Interaction logic for Meter.xaml
    /// </summary>
    public partial class Meter : UserControl
    {
        public string StrGUID { get; set; }

        public int DisplayPoint { get; set; }
        public double Interval { get; set; }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Meter()
        {
            InitializeComponent();
            XmlLocalizationUtil.SwitchLanguageDefault(this);
        }

        public Meter(object Ch_Binding)
        {
            InitializeComponent();
            try
            {
                this.DataContext = Ch_Binding;
                
                XmlLocalizationUtil.SwitchLanguageDefault(this);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void Meter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DependencyObject parent = this.Parent;
            // Stops at the first UserControl or at the top of the tree. The cast below throws if
            // the element reached is not a DisplayComponent.
            while ((!(parent is UserControl)) && (LogicalTreeHelper.GetParent(parent) != null))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            DisplayComponent displayComponent = (DisplayComponent)(FrameworkElement)parent;
            // reset heigh for meter when resize
            displayComponent.Row2Definition.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            displayComponent.Row3Definition.Height = new System.Windows.GridLength(4, System.Windows.GridUnitType.Star);
            displayComponent.Row4Definition.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);

            //resize indicate; a value row of 8 px or less keeps the old size
            if (tbChartValue.ActualHeight > 8)
                tbChartValue.FontSize = tbChartValue.ActualHeight - 8;
        }
    }
}
