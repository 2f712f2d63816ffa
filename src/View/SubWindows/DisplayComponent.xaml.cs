using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Services;
using SyveDex.Utilities;
using SyveDex.ViewModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using WPF.MDI;

namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// One panel of a StyleWindow: the selector of its channel and the Counter, Meter or Chart of
    /// its CH (the DataContext) by the StyleWindow's type. A meter or chart panel of a channel opens
    /// DisplaySetting for its range, centre and points.
    /// </summary>
    public partial class DisplayComponent : UserControl
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// "range;center;point" set by DisplaySetting, by channel ID.
        /// </summary>
        public static Dictionary<string, string> MeterSettingIdValueList = new Dictionary<string, string>();
        public static Dictionary<string, string> ChartSettingIdValueList = new Dictionary<string, string>();
        /// <summary>
        /// The meters and charts of the open sub-windows; ObjectListData removes a sub-window's
        /// ones by StrGUID when it closes.
        /// </summary>
        public static List<Meter> CurrentMetersList = new List<Meter>();
        public static List<Chart> CurrentChartsList = new List<Chart>();

        /// <summary>
        /// The controls built for the panels of each StyleWindow, by panel index. StyleWindow
        /// refreshes its items on every resize, which makes new DisplayComponents: they take the
        /// control already built for their panel when it shows the same channel as the same type.
        /// </summary>
        private static readonly ConditionalWeakTable<StyleWindow, Dictionary<int, UserControl>> BuiltComponents = new ConditionalWeakTable<StyleWindow, Dictionary<int, UserControl>>();

        public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register("Parameter",
            typeof(ChangeNotificationParameter), typeof(DisplayComponent));

        /// <summary>
        /// The panel's CH and its StyleWindow (a MultiBinding through ChangeNotificationMultiConverter).
        /// </summary>
        public ChangeNotificationParameter Parameter
        {
            get { return (ChangeNotificationParameter)GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        /// <summary>
        /// Position of the panel in its StyleWindow, as DisplayComponentInfo.Index.
        /// </summary>
        public int ComponentIdex { get; set; }

        /// <summary>
        /// Raised with the channel ComboBox as sender once a channel is chosen; the ComboBox's
        /// DataContext is then the chosen CH.
        /// </summary>
        public event EventHandler ChannelSelected;

        public DisplayComponent()
        {
            InitializeComponent();
        }

        private void DisplayComponent_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ChangeNotificationParameter parameter = Parameter;
                if (ComponentHost.Content != null || parameter == null || parameter.CorrespondingCH == null || parameter.ParentSubwindow == null)
                {
                    return;
                }
                StyleWindow styleWindow = parameter.ParentSubwindow;
                ComponentIdex = styleWindow.grdItemsControl.ItemContainerGenerator.IndexFromContainer(TemplatedParent);
                ComponentHost.Content = GetComponent(styleWindow, parameter.CorrespondingCH);
            }
            catch (Exception ex)
            {
                _logger.Error("DisplayComponent_Loaded " + ex.Message);
            }
        }

        /// <summary>
        /// The Counter, Meter or Chart of this panel: the one built before for it when it shows the
        /// same CH as the same type, else a new one with the StyleWindow's StrGUID and the range,
        /// centre and points stored for its channel or the application defaults.
        /// </summary>
        private UserControl GetComponent(StyleWindow styleWindow, CH ch)
        {
            Dictionary<int, UserControl> built = BuiltComponents.GetValue(styleWindow, w => new Dictionary<int, UserControl>());
            // The CH is shared by every sub-window that shows it, so the type is the window's own.
            string type = styleWindow.CPType == "Meter" || styleWindow.CPType == "Chart" ? styleWindow.CPType : "Counter";
            UserControl control;
            if (built.TryGetValue(ComponentIdex, out control))
            {
                // Taken from the panel that showed it before.
                ContentControl host = control.Parent as ContentControl;
                if (host != null)
                {
                    host.Content = null;
                }
                if (control.DataContext == ch && control.GetType().Name == type)
                {
                    return control;
                }
                CurrentMetersList.Remove(control as Meter);
                CurrentChartsList.Remove(control as Chart);
            }

            switch (type)
            {
                case "Meter":
                    Meter meter = new Meter(ch) { StrGUID = styleWindow.StrGUID };
                    SetMeter(meter, ch);
                    CurrentMetersList.Add(meter);
                    control = meter;
                    break;
                case "Chart":
                    Chart chart = new Chart(ch) { StrGUID = styleWindow.StrGUID };
                    SetChart(chart, ch);
                    CurrentChartsList.Add(chart);
                    control = chart;
                    break;
                default:
                    control = new Counter(ch) { StrGUID = styleWindow.StrGUID };
                    break;
            }
            built[ComponentIdex] = control;
            return control;
        }

        /// <summary>
        /// Applies to a new meter the setting stored for its channel, as DisplaySetting does, or the
        /// application defaults.
        /// </summary>
        private static void SetMeter(Meter meter, CH ch)
        {
            string value;
            if (ch.ID_IFEJForCH == null || !MeterSettingIdValueList.TryGetValue(ch.ID_IFEJForCH, out value))
            {
                XMLHelper.GetSettingForMeterFromXmlSetting(new List<Meter> { meter });
                return;
            }
            string[] setting = value.Split(';');
            double range = double.Parse(setting[0]);
            double center = double.Parse(setting[1]);
            meter.c1RadialGauge.Maximum = range + center;
            meter.c1RadialGauge.Minimum = center - range;
            meter.DisplayPoint = int.Parse(setting[2]);
            meter.BigMark.Interval = (meter.c1RadialGauge.Maximum - meter.c1RadialGauge.Minimum) / (meter.DisplayPoint - 1);
            meter.GaugeLabel.Interval = meter.BigMark.Interval;
            meter.Interval = meter.BigMark.Interval;
            Utility.SettingColorMeter(ch, meter);
        }

        /// <summary>
        /// Applies to a new chart the setting stored for its channel, as DisplaySetting does, or the
        /// application defaults.
        /// </summary>
        private static void SetChart(Chart chart, CH ch)
        {
            string value;
            if (ch.ID_IFEJForCH == null || !ChartSettingIdValueList.TryGetValue(ch.ID_IFEJForCH, out value))
            {
                XMLHelper.GetSettingForChartFromXmlSetting(new List<Chart> { chart });
                return;
            }
            string[] setting = value.Split(';');
            double range = double.Parse(setting[0]);
            double center = double.Parse(setting[1]);
            chart.nMaxPoints = int.Parse(setting[2]);
            chart.chart.View.AxisY.Max = range + center;
            chart.chart.View.AxisY.Min = center - range;
        }

        /// <summary>
        /// The chosen channel takes the panel's place in ListDetailCH with the panel's type and size;
        /// StyleWindow then records its ID for this panel.
        /// </summary>
        private void cboChannel_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                CH current = DataContext as CH;
                CH selected = cboChannel.SelectedItem as CH;
                if (current == null || selected == null || selected == current || Parameter == null || Parameter.ParentSubwindow == null)
                {
                    return;
                }
                selected.ComponentType = current.ComponentType;
                selected.CtrWidth = current.CtrWidth;
                selected.CtrHeight = current.CtrHeight;
                selected.CtrMargin = current.CtrMargin;
                cboChannel.DataContext = selected;
                // Replacing the item makes a new panel for it.
                ((SubWindowStyleViewModel)Parameter.ParentSubwindow.DataContext).ListDetailCH[ComponentIdex] = selected;
                if (ChannelSelected != null)
                {
                    ChannelSelected(cboChannel, e);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("cboChannel_DropDownClosed " + ex.Message);
            }
        }

        /// <summary>
        /// A counter panel of a device channel opens the counter settings of that channel. A meter
        /// or chart panel of a channel opens DisplaySetting in a new MdiChild; polling, the chart
        /// timer and the sub-window layout stay paused until it is applied or closed.
        /// </summary>
        [Obsolete]
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CH ch = DataContext as CH;
                if (ComponentHost.Content is Counter)
                {
                    if (ch != null && !(ch is CHArithmetic) && !string.IsNullOrEmpty(ch.ID_IFEJForCH))
                    {
                        CounterSettingDialog dialog = new CounterSettingDialog(null, null, ch, true);
                        ObjectListData.AddCounterSettingDialogOpen(dialog);
                        dialog.Show();
                    }
                    return;
                }
                // A panel without a channel has no display setting.
                if (ch == null || string.IsNullOrEmpty(ch.ID_IFEJForCH))
                {
                    return;
                }
                ResourceDictionary resource = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
                MdiContainer container = ((MainScreen)Window.GetWindow(this)).ParentWindows.Container;
                Meter meter = ComponentHost.Content as Meter;
                DisplaySetting setting = meter != null ? new DisplaySetting(meter, DisplaySetting.COMPONENT_METER + ch.ID_IFEJForCH)
                                                       : new DisplaySetting(ComponentHost.Content as Chart, DisplaySetting.COMPONENT_CHART + ch.ID_IFEJForCH);
                MdiChild child = new MdiChild
                {
                    Title = resource["251_SubWindow_04"].ToString(),
                    Width = 260,
                    Height = 170,
                    MaximizeBox = false,
                    Resizable = false,
                    Position = new Point(Math.Max(0, (container.ActualWidth - 260) / 2), Math.Max(0, (container.ActualHeight - 170) / 2))
                };
                setting.displayComponentParent = this;
                setting.mdiChildParent = child;
                child.Content = setting;
                child.Closed += DisplaySetting_Closed;

                Constant.OPEN_DISPLAYSETTING = true;
                foreach (ModuleIF module in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    module.waitHandle.Reset();
                }
                Chart.dt.Stop();
                container.Children.Add(child);
            }
            catch (Exception ex)
            {
                _logger.Error("btnSetting_Click " + ex.Message);
            }
        }

        /// <summary>
        /// Undoes the pause when the DisplaySetting window closes, also by its X where Apply, which
        /// undoes it too, never runs.
        /// </summary>
        private static void DisplaySetting_Closed(object sender, RoutedEventArgs e)
        {
            foreach (ModuleIF module in ThreadCheckUSB.GetlistModuleIFConnect())
            {
                module.waitHandle.Set();
            }
            Chart.dt.Start();
            Constant.OPEN_DISPLAYSETTING = false;
        }

        /// <summary>
        /// Closes the MdiChild of this panel's DisplaySetting.
        /// </summary>
        public void CloseHandler(MdiChild mdiChild)
        {
            if (mdiChild != null)
            {
                mdiChild.Close();
            }
        }
    }
}
