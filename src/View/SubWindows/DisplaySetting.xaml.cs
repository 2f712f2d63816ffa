/*
 * Lets the user edit the vertical scale (center and half-span) and the point count of one meter or
 * chart sub-window. Each constructor loads application defaults through GetForSetting and then
 * fills the three text boxes, taking the values from the passed component where there is one.
 * Apply runs ValidateForm, then SettingForMeter or SettingForChart parses the boxes and writes the
 * limits back as center plus or minus the range. It also stores "range;center;points" under the
 * component's ID in DisplayComponent's static dictionaries. The finally block of Apply wakes the
 * connected modules' wait handles, starts Chart.dt and clears Constant.OPEN_DISPLAYSETTING,
 * including when Apply rejects the input and returns early.
 */
using System;
using System.Reflection;

using System.Windows;
using System.Windows.Controls;

using C1.WPF.Gauge;
using C1.WPF.C1Chart;
using WPF.MDI;
using SyveDex.Helpers;
using SyveDex.Utilities;
using SyveDex.Entities;
using SyveDex.Services;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;

namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// Interaction logic for DisplaySetting.xaml
    /// </summary>
    public partial class DisplaySetting : UserControl
    {
        /// <summary>
        /// Used for display log message
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Kind markers for the edited component. componentSelected is set to the meter or chart
        /// value, and ApplySettingToSubwindow switches on it.
        /// </summary>
        public const string COMPONENT_METER = @"meter-";
        public const string COMPONENT_CHART = @"chart-";
        public const string COMPONENT_COUNTER = @"counter-";
        /// <summary>
        /// The Meter or Chart given to a constructor. It stays null for the tag-only constructor or
        /// a null component, so Apply then changes no component.
        /// </summary>
        private object objectSelected;

        /// <summary>
        /// Gauge limits read in the meter constructor.
        /// </summary>
        private double maximun;
        private double minimun;

        /// <summary>
        /// Working values: GetForSetting loads them from application settings, and the SettingFor
        /// methods then overwrite them from the text boxes.
        /// </summary>
        private double range;
        private double center;
        private int displayPoint;

        /// <summary>
        /// Stays empty when a constructor returns on a null component, and then
        /// ApplySettingToSubwindow matches no case.
        /// </summary>
        private string componentSelected = "";

        // Window parent
        public MdiChild mdiChildParent;
        /// <summary>
        /// Set by the caller. When it is non-null, Apply calls its CloseHandler, and
        /// UpdateIdValueSettingSubwindows only records settings when it is non-null.
        /// </summary>
        public DisplayComponent displayComponentParent;

        /// <summary>
        /// The meter constructor uses the text after the first '-' of this tag as its key into
        /// MeterSettingIdValueList.
        /// </summary>
        public string IdTag = "";

        /// <summary>
        /// Setting for chart
        /// </summary>
        /// <param name="tag"></param>
        public DisplaySetting(string tag)
        {
            // No component is passed here, so the boxes show only the application defaults and
            // Apply just closes and restarts.
            InitializeComponent();
            componentSelected = COMPONENT_CHART;

            XmlLocalizationUtil.SwitchLanguageDefault(this);
            GetForSetting();

            this.txtCenter.Text = center.ToString();
            this.txtRange.Text = range.ToString();
            this.txtPoint.Text = displayPoint.ToString();
            IdTag = tag;
        }
        /// <summary>
        /// Setting for meter
        /// </summary>
        /// <param name="meter"></param>
        /// <param name="tag"></param>
        public DisplaySetting(Meter meter,string tag)
        {
            InitializeComponent();
            XmlLocalizationUtil.SwitchLanguageDefault(this);

            // Returns before IdTag, componentSelected or objectSelected are set, so a later Apply
            // edits nothing.
            if (meter == null)
            {
                return;
            }
            IdTag = tag;
            componentSelected = COMPONENT_METER;
            objectSelected = meter;

            GetForSetting();

            maximun = meter.c1RadialGauge.Maximum;
            minimun = meter.c1RadialGauge.Minimum;

            // Half the span around the midpoint. For example, Max 150 and Min 50 give meterRange
            // 50 and center 100.
            double meterRange = (maximun - minimun) / 2.0;

            center = maximun - meterRange;

            this.txtCenter.Text = center.ToString();
            this.txtRange.Text = meterRange.ToString();

            // With no tag, the point box shows the application default.
            if (string.IsNullOrEmpty(IdTag))
            {
                txtPoint.Text = displayPoint.ToString();
                return;
            }
            // A tag "X-7" yields the key "7". A tag without '-' is used whole, because IndexOf
            // returns -1 and the substring then starts at 0.
            txtPoint.Text = getPointSettingMeter(IdTag.Substring(IdTag.IndexOf("-") + 1).Trim());
        }

        /// <summary>
        /// Returns the meter's point count as text. It is the third field of the stored
        /// "range;center;points" value, or the chart_point setting (20 if that does not parse) when
        /// the ID is empty, the dictionary is null or empty, or the ID is absent.
        /// </summary>
        private string getPointSettingMeter(string ID)
        {
            string point = "";
            if (string.IsNullOrEmpty(ID))
            {
                int defTemp;
                if (!int.TryParse(XmlStaticData.XmlApplicationSetting.chart_point, out defTemp))
                {
                    defTemp = int.Parse("20");
                }
                point = defTemp.ToString();
            }
            else
            {
                if (DisplayComponent.MeterSettingIdValueList != null && DisplayComponent.MeterSettingIdValueList.Count > 0)
                {
                    if (DisplayComponent.MeterSettingIdValueList.ContainsKey(ID))
                    {
                        DisplayComponent.MeterSettingIdValueList.TryGetValue(ID, out point);
                        // A stored "30;0;5" gives "5". A value with fewer than three fields is
                        // returned whole.
                        string[] pt = point.Split(';');
                        if (pt.Length >= 3)
                        {
                            point = pt[2];

                        }
                    }
                    else
                    {
                        int defTemp;
                        if (!int.TryParse(XmlStaticData.XmlApplicationSetting.chart_point, out defTemp))
                        {
                            defTemp = int.Parse("20");
                        }
                        point = defTemp.ToString();
                    }
                }
                else
                {
                    int defTemp;
                    if (!int.TryParse(XmlStaticData.XmlApplicationSetting.chart_point, out defTemp))
                    {
                        defTemp = int.Parse("20");
                    }
                    point = defTemp.ToString();
                }
            }
            return point;
        }
        /// <summary>
        /// Setting for chart
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="tag"></param>
        public DisplaySetting(Chart chart, string tag)
        {
            InitializeComponent();
            XmlLocalizationUtil.SwitchLanguageDefault(this);
            if (chart == null)
            {
                return;
            }
            IdTag = tag;
            componentSelected = COMPONENT_CHART;
            objectSelected = chart;

            GetForSetting();

            // These locals hide the fields of the same names, so the fields stay untouched for a
            // chart.
            double maximun = chart.chart.View.AxisY.Max;
            double minimun = chart.chart.View.AxisY.Min;
            // Half the span around the midpoint, as for a meter. For example, Max 130 and Min 70
            // give range 30 and center 100.
            double spec_range = maximun - minimun;
            spec_range = spec_range / 2.0;
            double spec_center = maximun - spec_range;

            this.txtCenter.Text = spec_center.ToString();
            this.txtRange.Text = spec_range.ToString();
            // Shows the chart's current point count rather than the stored default.
            this.txtPoint.Text = chart.nMaxPoints.ToString();
        }

        /// <summary>
        /// Resets range, center and displayPoint from application settings, falling back to 30, 0
        /// and 20. The SettingFor methods call it first so that a blank box keeps the default.
        /// </summary>
        private void GetForSetting()
        {
            // Range setting
            if (!double.TryParse(XmlStaticData.XmlApplicationSetting.chart_range, out range))
            {
                range = double.Parse("30");
            }
            // Center setting
            if (!double.TryParse(XmlStaticData.XmlApplicationSetting.chart_center, out center))
            {
                center = double.Parse("0");
            }
            // Chart point
            if (!int.TryParse(XmlStaticData.XmlApplicationSetting.chart_point, out displayPoint))
            {
                displayPoint = int.Parse("20");
            }
        }

        private void ApplySettingToSubwindow(object component)
        {
            switch (componentSelected)
            {
                case COMPONENT_METER:
                    // The 'as' casts give null if objectSelected is of the other type.
                    SettingForMeter(component as Meter);
                    break;
                case COMPONENT_CHART:
                    SettingForChart(component as Chart);
                    break;
            }
        }

        private void SettingForMeter(Meter meter)
        {

            GetForSetting();

            // These parses follow ValidateForm, which already rejected text that will not convert.
            if (!string.IsNullOrEmpty(this.txtRange.Text))
                range = double.Parse(this.txtRange.Text.Trim());
            if (!string.IsNullOrEmpty(this.txtCenter.Text))
                center = double.Parse(this.txtCenter.Text.Trim());
            if (!string.IsNullOrEmpty(this.txtPoint.Text))
                displayPoint = int.Parse(this.txtPoint.Text.Trim());

            // A negative range is flipped so that Maximum stays above Minimum. Range 30 and center
            // 100 give Maximum 130 and Minimum 70.
            range = Math.Abs(range);
            meter.c1RadialGauge.Maximum = range + center;
            meter.c1RadialGauge.Minimum = -1 * range + center;

            meter.DisplayPoint = displayPoint;            
            // The big-mark step splits the span into DisplayPoint - 1 gaps. Maximum 130, Minimum
            // 70 and 3 points give an interval of 30 and marks at 70, 100 and 130. The guard
            // avoids dividing by zero.
            if (meter.DisplayPoint > 1)
            {
                meter.BigMark.Interval = (meter.c1RadialGauge.Maximum - meter.c1RadialGauge.Minimum)
                                            / (meter.DisplayPoint - 1);

                meter.GaugeLabel.Interval = meter.BigMark.Interval;

                meter.Interval = meter.BigMark.Interval;
            }

            // Colours and stored settings are only updated when the DataContext is a CH.
            CH IFEJ = meter.DataContext as CH;
            if (IFEJ != null)
            {
                //Update color for gauge Meter
                Utility.SettingColorMeter(IFEJ, meter);

                // Stores the absolute range, so reopening shows it positive.
                this.UpdateIdValueSettingSubwindows(COMPONENT_METER,IFEJ.ID_IFEJForCH, range, center, displayPoint);
            }

        }

        private void SettingForChart(Chart chart)
        {
            GetForSetting();

            if (!string.IsNullOrEmpty(this.txtRange.Text))
                range = double.Parse(this.txtRange.Text.Trim());
            if (!string.IsNullOrEmpty(this.txtCenter.Text))
                center = double.Parse(this.txtCenter.Text.Trim());
            if (!string.IsNullOrEmpty(this.txtPoint.Text))
                displayPoint = int.Parse(this.txtPoint.Text.Trim());

            range = Math.Abs(range);

            // Changing the point count also resets the counter and discards the buffered points,
            // so plotting restarts under the new limit.
            chart.nMaxPoints = displayPoint;
            chart.counter = 0;
            chart._pts.Clear();

            range = Math.Abs(range);
            chart.chart.View.AxisY.Max = range + center;
            chart.chart.View.AxisY.Min = -1 * range + center;

            CH IFEJ = chart.DataContext as CH;
            if (IFEJ != null)
            {
                // Keyed by the CH's ID, as for a meter.
                this.UpdateIdValueSettingSubwindows(COMPONENT_CHART,IFEJ.ID_IFEJForCH, range, center, displayPoint);
            }
        }

        /// <summary>
        /// On valid input it applies the settings and closes the host window. The finally block
        /// runs on every path, including the two warning returns, where the panel stays open.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Get resource
                ResourceDictionary resource = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);

                // A failed validation stops here, before any component is changed.
                if (!ValidateForm())
                {
                    MessageBox.Show(resource["Input_Invalid"].ToString(), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Check display point input for meter
                if (componentSelected == COMPONENT_METER)
                {
                    // A point count below 3 for a meter gets its own message before anything is
                    // applied; a blank box keeps the default.
                    if (!string.IsNullOrEmpty(txtPoint.Text.Trim()) && System.Convert.ToInt32(txtPoint.Text.Trim()) < 3)
                    {
                        MessageBox.Show(resource["Meter_DisplayPoint_Invalid"].ToString(), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }

                // objectSelected is null for the tag-only constructor, so then only the close and
                // restart happen.
                if (objectSelected != null)
                {
                    ApplySettingToSubwindow(objectSelected);
                }

                // Skipped when an exception is thrown above. The error is only logged, and the
                // finally block still runs.
                if (displayComponentParent != null)
                    displayComponentParent.CloseHandler(mdiChildParent);
            }
            catch (Exception ex)
            {
                _logger.Error("Error DisplaySetting: " + ex.Message);
            }
            finally
            {
                // Restart thread USB
                foreach (ModuleIF module in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    module.waitHandle.Set();
                }
                // Runs together with the module wake-up even after an error.
                Chart.dt.Start();
                Constant.OPEN_DISPLAYSETTING = false;
            }
        }

        /// <summary>
        /// Returns false on any parse exception. Otherwise it checks the range is within -500 to
        /// 500 and the points are within 1 to 200 for a chart or 3 to 30 for a meter. Center is
        /// only checked for parsing, and blank boxes take the defaults 30, 0 and 20, which pass.
        /// </summary>
        private bool ValidateForm()
        {
            bool isValid = true;
            // Define value default for range: 30 and center: 0
            decimal spec_range = StringDataConverter.ToDecimal("30");
            decimal spec_center = StringDataConverter.ToDecimal("0");
            // Define value default for point: 20
            decimal displayPoint = StringDataConverter.ToDecimal("20");

            #region > Validate thousand
            try
            {
                if (!string.IsNullOrEmpty(this.txtRange.Text))
                    spec_range = StringDataConverter.ToDecimal2(this.txtRange.Text.Trim());
                if (!string.IsNullOrEmpty(this.txtCenter.Text))
                    spec_center = StringDataConverter.ToDecimal2(this.txtCenter.Text.Trim());

                if (componentSelected == COMPONENT_CHART)
                {
                    if (!string.IsNullOrEmpty(this.txtPoint.Text))
                    {
                        displayPoint = StringDataConverter.ToDecimal2(this.txtPoint.Text.Trim());
                        // Convert.ToInt32 throws on text such as "2.5", so a fractional point
                        // count fails through the catch.
                        displayPoint = System.Convert.ToInt32(this.txtPoint.Text.Trim());
                    }
                    if ((displayPoint < 1) || (displayPoint > 200))
                    {
                        isValid = false;
                    }
                    if ((spec_range < -500) || (spec_range > 500))
                    {
                        isValid = false;
                    }
                }

                // If componentSelected is empty, neither branch runs and only the range and center
                // parses are checked.
                if (componentSelected == COMPONENT_METER)
                {
                    if (!string.IsNullOrEmpty(this.txtPoint.Text))
                    {
                        displayPoint = StringDataConverter.ToDecimal2(this.txtPoint.Text.Trim());
                        displayPoint = System.Convert.ToInt32(this.txtPoint.Text.Trim());
                    }
                    if ((displayPoint < 3) || (displayPoint > 30))
                    {
                        isValid = false;
                    }
                    if ((spec_range < -500) || (spec_range > 500))
                    {
                        isValid = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Input invalid " + ex.Message);
                return false;
            }

            #endregion

            return isValid;
        }

        /// <summary>
        /// Writes "range;center;points", for example 30, 100 and 3 give "30;100;3", under the ID in
        /// the chart or meter dictionary. An existing entry is removed and re-added, so each ID
        /// holds one value. Nothing is stored when displayComponentParent is null.
        /// </summary>
        private void UpdateIdValueSettingSubwindows(string componetCase, string ifejchId, double range, double center,int displayPoint)
        {
            string value = range.ToString() + ";" + center.ToString()+ ";" + displayPoint.ToString();
            if (displayComponentParent != null)
            {
                switch (componetCase)
                {
                    case COMPONENT_CHART: // CHART CASE

                        if (DisplayComponent.ChartSettingIdValueList.ContainsKey(ifejchId))
                        {
                            DisplayComponent.ChartSettingIdValueList.Remove(ifejchId);
                            DisplayComponent.ChartSettingIdValueList.Add(ifejchId, value);
                        }
                        else
                        {
                            DisplayComponent.ChartSettingIdValueList.Add(ifejchId, value);
                        }
                        break;
                    case COMPONENT_METER: // METER CASE
                        if (DisplayComponent.MeterSettingIdValueList.ContainsKey(ifejchId))
                        {
                            DisplayComponent.MeterSettingIdValueList.Remove(ifejchId);
                            DisplayComponent.MeterSettingIdValueList.Add(ifejchId, value);
                        }
                        else
                        {
                            DisplayComponent.MeterSettingIdValueList.Add(ifejchId, value);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
