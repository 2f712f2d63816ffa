/*
 * Lets the user edit three chart display values (range, center, point count) and the UI language,
 * then saves them to ApplicationSetting.xml. On load, the stored strings from
 * XmlStaticData.XmlApplicationSetting seed the text boxes, and a language tag is resolved and
 * preselected. OK first rejects a point count above 200, then parses the boxes and calls
 * ValidateForm. On success it writes the setting object and file, switches language, closes the
 * dialog and pushes the saved values to the current meters and charts. ValidateForm also runs when
 * tab 0 is selected, and it moves the tab control to index 1 whenever input fails.
 */
namespace SyveDex.View
{
    using SyveDex.Helpers;
    using SyveDex.Utilities;
    using SyveDex.View.SubWindows;
    using SyveDex.Xml.Common;
    using log4net;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SettingDialog.xaml
    /// </summary>
    public partial class SettingDialog : Window
    {
        /// <summary>
        /// Records conversion failures from btnOK_Click and ValidateForm.
        /// </summary>
        private readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Chooses the resource dictionary for warning texts; it is set again on every load, not
        /// from the combo box.
        /// </summary>
        private string langTag = "en-US";
        public SettingDialog()
        {
            this.InitializeComponent();

            // Settings are read on Loaded, so each load shows the values currently held in
            // XmlApplicationSetting.
            this.Loaded += this.SettingDialog_Loaded;
        }

        private void SettingDialog_Loaded(object sender, RoutedEventArgs e)
        {
            this.langTag = "en-US";
            // The text boxes work on this copy of the stored strings; XmlApplicationSetting itself
            // changes only in btnOK_Click after validation passes.
            var settingData = new SettingDialogData();
            settingData.chart_center = XmlStaticData.XmlApplicationSetting.chart_center;
            settingData.chart_point = XmlStaticData.XmlApplicationSetting.chart_point;
            settingData.chart_range = XmlStaticData.XmlApplicationSetting.chart_range;
            this.txtDisplayRange.DataContext = settingData;
            this.txtCenter.DataContext = settingData;
            this.txtDisplayPoint.DataContext = settingData;

            //change language
            if (Utility.Checklang(XmlStaticData.XmlApplicationSetting.Lang))
            {
                // The stored language is used if Checklang accepts it; otherwise the current
                // culture name is tried, and "en-US" is the last fallback. For example, a rejected
                // stored value with a rejected culture such as "fr-FR" gives "en-US".
                langTag = XmlStaticData.XmlApplicationSetting.Lang;
            }
            else
            {
                langTag = CultureInfo.CurrentCulture.Name;
                if (!Utility.Checklang(langTag))
                {
                    langTag = "en-US";
                }
            }
            // Selects the first item whose Tag equals the resolved tag; if none matches, the
            // selection is left as it is.
            foreach (ComboBoxItem item in this.cmbLanguage.Items)
            {
                if (item.Tag.ToString() == this.langTag)
                {
                    this.cmbLanguage.SelectedValue = item;
                    break;
                }
            }
            XmlLocalizationUtil.SwitchLanguageDefault(this);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The chosen tag goes into SplashScreen.LanguageTag before any validation, so it stays
            // set even when the input is rejected below.
            var tag = (this.cmbLanguage.SelectedItem as ComboBoxItem).Tag.ToString();
            // These defaults (range 30, center 0, points 20) are kept for any box left empty.
            decimal rangeVal = StringDataConverter.ToDecimal("30");
            decimal centerVal = StringDataConverter.ToDecimal("0");
            decimal pointVal = StringDataConverter.ToDecimal("20");

            SyveDex.SplashScreen.LanguageTag = tag;
            try
            {
                //EJ Check Point
                //GA_025_QA-093_Issue-002
                if (!string.IsNullOrEmpty(this.txtDisplayPoint.Text.Trim()) && Convert.ToDouble(this.txtDisplayPoint.Text.Trim()) > 200)
                {

                    MessageBox.Show(XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(this.langTag)["Input_Invalid"].ToString(),
                    "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                    return;
                }
                if (!string.IsNullOrEmpty(this.txtDisplayRange.Text))
                {
                    rangeVal = StringDataConverter.ToDecimal2(this.txtDisplayRange.Text.Trim());
                    // The range is saved as a positive number, so "-40" is stored as "40";
                    // ValidateForm checks the raw signed value against ±500.
                    rangeVal = Math.Abs(rangeVal);
                }
                if (!string.IsNullOrEmpty(this.txtDisplayPoint.Text))
                {
                    pointVal = StringDataConverter.ToDecimal2(this.txtDisplayPoint.Text.Trim());

                }
                if (!string.IsNullOrEmpty(this.txtCenter.Text))
                {
                    centerVal = StringDataConverter.ToDecimal2(this.txtCenter.Text.Trim());
                }
                // Values are parsed here and again in ValidateForm; nothing is saved unless both
                // passes succeed.
                if (this.ValidateForm())
                {
                    XmlStaticData.XmlApplicationSetting.chart_range = rangeVal.ToString();
                    XmlStaticData.XmlApplicationSetting.chart_center = centerVal.ToString();
                    XmlStaticData.XmlApplicationSetting.chart_point = pointVal.ToString();
                    // The file is written before the language switch and before DialogResult is
                    // set, which closes the dialog.
                    XMLHelper.Instance.WriteApplicationSettingDataToXml(XmlStaticData.XmlApplicationSetting, XmlConstant.FOLDER_APPLICATION_PATH, "ApplicationSetting.xml");
                    XmlLocalizationUtil.SwitchLanguage(this, tag);
                    this.DialogResult = true;
                    //get setting from xml then transfer to displaycomponent
                    XMLHelper.GetSettingForMeterFromXmlSetting(DisplayComponent.CurrentMetersList);
                    XMLHelper.GetSettingForChartFromXmlSetting(DisplayComponent.CurrentChartsList);
                }
                else
                {
                    MessageBox.Show(XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(this.langTag)["Input_Invalid"].ToString(), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                // Any parse or conversion failure in the block ends here, and nothing is saved.
                this._logger.Error("Input invalid " + ex.Message);
                MessageBox.Show(XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(this.langTag)["Input_Invalid"].ToString(), "", MessageBoxButton.OK, MessageBoxImage.Warning);

            }

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Shows the binding's validation message as the control's tooltip while the error exists,
        /// and clears it when the error is removed.
        /// </summary>
        private void NumberError(object sender, ValidationErrorEventArgs e)
        {

            if (e.Action == ValidationErrorEventAction.Added)
            {
                ((Control)sender).ToolTip = e.Error.ErrorContent.ToString();
            }
            else
            {
                ((Control)sender).ToolTip = "";
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var resource = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(this.langTag);
            var msgValue = resource["022_SettingDialog_01"].ToString();
            var index = (sender as TabControl).SelectedIndex;
            // SelectionChanged also bubbles up from child selectors such as the language combo
            // box; only events from the TabControl itself are handled.
            if (!(e.Source is TabControl))
            {
                return;
            }

            switch (index)
            {
                case 0:
                    // On failure ValidateForm sets SelectedIndex to 1, so moving to tab 0 with bad
                    // input sends the user straight back to tab 1.
                    if (this.ValidateForm())
                    {
                        break;
                    }
                    else
                    {
                        MessageBox.Show(resource["Input_Invalid"].ToString(), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                case 1: break;
                default:
                    Console.WriteLine("Tab: Default");
                    break;
            }
        }

        /// <summary>
        /// Returns false when the range is outside -500..500, when the point count is below 1, or
        /// when any box fails to convert. Empty boxes keep their defaults and pass.
        /// </summary>
        private bool ValidateForm()
        {
            var valid = true;
            decimal rangeVal = StringDataConverter.ToDecimal("30");
            decimal centerVal = StringDataConverter.ToDecimal("0");
            decimal pointVal = StringDataConverter.ToDecimal("20");
            try
            {
                if (!string.IsNullOrEmpty(this.txtDisplayRange.Text))
                {
                    rangeVal = StringDataConverter.ToDecimal2(this.txtDisplayRange.Text.Trim());
                }
                if (!string.IsNullOrEmpty(this.txtDisplayPoint.Text))
                {
                    pointVal = StringDataConverter.ToDecimal2(this.txtDisplayPoint.Text.Trim());
                    // The point count must be a whole number, because "2.5" makes Convert.ToInt32
                    // throw, which the catch turns into false.
                    pointVal = Convert.ToInt32(this.txtDisplayPoint.Text.Trim());
                }
                if (!string.IsNullOrEmpty(this.txtCenter.Text))
                {
                    centerVal = StringDataConverter.ToDecimal2(this.txtCenter.Text.Trim());
                }

                if (rangeVal < -500 || rangeVal > 500)
                {
                    valid = false;
                }
                if (pointVal < 1)
                {
                    valid = false;
                }
                if (valid == false)
                {
                    this.tbcSetting.SelectedIndex = 1;
                }
            }
            catch (Exception ex) //convert error
            {
                this.tbcSetting.SelectedIndex = 1;
                this._logger.Error("Input invalid " + ex.Message);
                return false;
            }

            return valid;
        }
    }

    /// <summary>
    /// String holder for the three chart values, used as the DataContext of the text boxes.
    /// </summary>
    public class SettingDialogData
    {
        public string chart_range { get; set; }
        public string chart_center { get; set; }
        public string chart_point { get; set; }
    }
}
