/*
 * Edits computed-channel templates in a dialog. The constructor pauses the connected modules' wait
 * handles and the chart timer, copies the loaded templates into a bindable list, fills the
 * operation, tolerance and peak-mode lists, and selects the template whose trimmed name was passed
 * in. Selecting a template copies its values into the form properties through
 * RefreshCHArithmeticAfterSelectTheTemplate. SaveCHArithmeticTemplate builds a template from the
 * form with GetCHArithmeticOnForm, asks before taking another template's name, writes the file,
 * rereads XmlStaticData.XmlCHArithmeticsList and updates the dialog's list. CloseWindow closes the
 * window and resumes what the constructor paused.
 */
using SyveDex.Xml.Common;
using SyveDex.Xml.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SyveDex.Utilities;
using System.Collections.ObjectModel;
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.View.SubWindows;
using SyveDex.Services;

namespace SyveDex.ViewModel
{
    /// <summary>
    /// Dialog view model for editing one computed-channel template, which is saved as an XML file
    /// named after the template.
    /// </summary>
    public class CHArithmeticSettingTemplateViewModel : BaseViewModel
    {
        private string _txtName = string.Empty;
        private string _txtArithmeticExpression;
        private string _txtGap;
        private string _txtPreset_value;
        private string _txtS1_lower;
        private string _txtS2;
        private string _txtS3;
        private string _txtS4_upper;
        private ObservableCollection<string> _cmbCaculationCH;
        private string _cmbCaculationCH_selected;
        private ObservableCollection<CboKeyValue> _cmbTolerance;
        private CboKeyValue _cmbTolerance_selected;
        private ObservableCollection<CboKeyValue> _cmbPeakMode;
        private CboKeyValue _cmbPeakMode_selected;
        private ObservableCollection<XmlCHArithmetic> _xmlCHArithmeticsTemplate;
        private XmlCHArithmetic _xmlCHArithmeticSelectedTemplate;
        private XMLHelper _xmlHelper = XMLHelper.Instance;

        public CHArithmeticSettingTemplateViewModel(string name)
        {
            // If any step throws, the catch resumes the modules and the timer at once, so the
            // dialog then stays open without the pause.
            try
            {
                // Pauses the USB module threads and the chart timer while the dialog is open;
                // CloseWindow (or closing the window) resumes them.
                foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    mIF.waitHandle.Reset();
                }
                Chart.dt.Stop();
                _xmlCHArithmeticsTemplate = new ObservableCollection<XmlCHArithmetic>();
                if (XmlStaticData.XmlCHArithmeticsList != null)
                {
                    // Copies the references into a new collection, so adding or reordering
                    // templates here leaves XmlStaticData.XmlCHArithmeticsList unchanged.
                    XmlStaticData.XmlCHArithmeticsList.ForEach(item => { _xmlCHArithmeticsTemplate.Add(item); });
                }
                // The lists must be loaded before a template is selected, because selecting one
                // looks up its operation, tolerance and peak mode in them.
                GetInitDefaultComboboxs();
                InitCommandCHArithmetic();
                // A null name, or one that matches no template, selects nothing: the text fields
                // keep their initial values and the lists keep their first entries.
                GetInitTemplateSelected(name);
            }
            catch (Exception e)
            {
                _logger.Error("CHArithmeticSettingTemplateViewModel " + e.Message);
                foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    mIF.waitHandle.Set();
                }
                Chart.dt.Start();
            }
        }

        #region Command
        public ICommand SaveCHArithmeticTemplateCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        private void InitCommandCHArithmetic()
        {
            // Both commands can always run; their parameter is the dialog window given as the
            // command parameter.
            SaveCHArithmeticTemplateCommand = new RelayCommand<Window>((p) => { return true; }, (p) => SaveCHArithmeticTemplate(p));
            CloseCommand = new RelayCommand<Window>((p) => { return true; }, (p) => CloseWindow(p));
        }

        private void CloseWindow(Window window)
        {
            try
            {
                // With a null window, Close throws, the error is logged, and the finally block
                // still resumes the modules and the timer.
                window.Close();
                Dispose();
            }
            catch (Exception e)
            {
                _logger.Error("Error " + e.Message);
            }
            finally
            {
                // Runs in finally so the pause started in the constructor is undone even when
                // Close or Dispose throws.
                foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    mIF.waitHandle.Set();
                }
                Chart.dt.Start();
            }
        }
        #endregion

        #region Notify Property

        public ObservableCollection<XmlCHArithmetic> XmlCHArithmeticsTemplate
        {
            get { return _xmlCHArithmeticsTemplate; }
            // Raises the change only for a new collection; saving replaces the whole collection
            // after sorting so that the bound list shows the new order.
            set { if (_xmlCHArithmeticsTemplate != value) { _xmlCHArithmeticsTemplate = value; OnPropertyChanged("XmlCHArithmeticsTemplate"); } }
        }

        public XmlCHArithmetic XmlCHArithmeticSelectedTemplate
        {
            get { return _xmlCHArithmeticSelectedTemplate; }
            set
            {
                // Setting the same template again does nothing, so the user's edits to the form
                // are kept. Setting null raises the change, but the refresh then leaves the form
                // as it is.
                if (_xmlCHArithmeticSelectedTemplate != value)
                {
                    _xmlCHArithmeticSelectedTemplate = value;
                    OnPropertyChanged("XmlCHArithmeticSelectedTemplate");
                    RefreshCHArithmeticAfterSelectTheTemplate();
                }
            }
        }

        public string TxtName
        {
            get { return _txtName; }
            // Like the other text setters, it raises no notification when the same string is
            // assigned again.
            set { if (_txtName != value) { _txtName = value; OnPropertyChanged("TxtName"); } }
        }

        public string TxtArithmeticExpression
        {
            get { return _txtArithmeticExpression; }
            set { if (_txtArithmeticExpression != value) { _txtArithmeticExpression = value; OnPropertyChanged("TxtArithmeticExpression"); } }
        }

        public string TxtGap
        {
            get { return _txtGap; }
            set { if (_txtGap != value) { _txtGap = value; OnPropertyChanged("TxtGap"); } }
        }

        public string TxtPreset_value
        {
            get { return _txtPreset_value; }
            set { if (_txtPreset_value != value) { _txtPreset_value = value; OnPropertyChanged("TxtPreset_value"); } }
        }

        public string TxtS1_lower
        {
            get { return _txtS1_lower; }
            set { if (_txtS1_lower != value) { _txtS1_lower = value; OnPropertyChanged("TxtS1_lower"); } }
        }

        public string TxtS2
        {
            get { return _txtS2; }
            set { if (_txtS2 != value) { _txtS2 = value; OnPropertyChanged("TxtS2"); } }
        }

        public string TxtS3
        {
            get { return _txtS3; }
            set { if (_txtS3 != value) { _txtS3 = value; OnPropertyChanged("TxtS3"); } }
        }

        public string TxtS4_upper
        {
            get { return _txtS4_upper; }
            set { if (_txtS4_upper != value) { _txtS4_upper = value; OnPropertyChanged("TxtS4_upper"); } }
        }

        /// <summary>
        /// The operation names are shown as they are, because Utility.CaculationValueCHArithmetic
        /// compares them literally.
        /// </summary>
        public ObservableCollection<string> CmbCaculationCH { get { return _cmbCaculationCH; } }

        public string CmbCaculationCH_selected
        {
            get { return _cmbCaculationCH_selected; }
            set { if (_cmbCaculationCH_selected != value) { _cmbCaculationCH_selected = value; OnPropertyChanged("CmbCaculationCH_selected"); } }
        }

        public ObservableCollection<CboKeyValue> CmbTolerance { get { return _cmbTolerance; } }

        public CboKeyValue CmbTolerance_selected
        {
            get { return _cmbTolerance_selected; }
            set { if (_cmbTolerance_selected != value) { _cmbTolerance_selected = value; OnPropertyChanged("CmbTolerance_selected"); } }
        }

        public ObservableCollection<CboKeyValue> CmbPeakMode { get { return _cmbPeakMode; } }

        public CboKeyValue CmbPeakMode_selected
        {
            get { return _cmbPeakMode_selected; }
            set { if (_cmbPeakMode_selected != value) { _cmbPeakMode_selected = value; OnPropertyChanged("CmbPeakMode_selected"); } }
        }
        #endregion

        #region Method

        private void GetPeakModes()
        {
            // Takes resource strings 164 to 167 as the peak-mode labels, keyed "00" to "03" by
            // position as for channel templates.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmbPeakMode, 164, 167, 90, 0, "_CounterSettingDialog_", true);
            if (_cmbPeakMode != null)
            {
                for (var i = 0; i < _cmbPeakMode.Count; i++)
                {
                    // Keys are set by position, replacing whatever key the helper gave. They must
                    // match the Peakmode strings stored in templates. For example, the third label
                    // gets "02", and a template saved with "02" selects it again.
                    _cmbPeakMode[i].Key = "0" + i.ToString();
                }
            }
        }

        /// <summary>
        /// Get list of combobox on this window
        /// </summary>
        private void GetInitDefaultComboboxs()
        {
            // The order of this list decides the default: "Add" is selected first.
            _cmbCaculationCH = new ObservableCollection<string> { "Add", "Sub", "Multiply", "Divide", "Max", "Min", "MaxMin" };
            _cmbTolerance = DropdownListDataHelper.Cmb_param_08_tolerance_jud_setting;
            GetPeakModes();
            // Writes the fields directly, with no change notification, because this runs in the
            // constructor before any binding.
            _cmbCaculationCH_selected = _cmbCaculationCH[0];
            _cmbTolerance_selected = _cmbTolerance.FirstOrDefault();
            // With an empty list, FirstOrDefault leaves the selection null. Saving then fails on
            // its Key and shows the save error.
            _cmbPeakMode_selected = _cmbPeakMode.FirstOrDefault();
        }

        private void RefreshCHArithmeticAfterSelectTheTemplate()
        {
            // A null selection leaves every form value unchanged.
            if (XmlCHArithmeticSelectedTemplate != null)
            {
                TxtName = XmlCHArithmeticSelectedTemplate.Name;
                TxtArithmeticExpression = XmlCHArithmeticSelectedTemplate.ArithmeticExpression;
                TxtGap = XmlCHArithmeticSelectedTemplate.Gap;
                TxtPreset_value = XmlCHArithmeticSelectedTemplate.Preset;
                TxtS1_lower = XmlCHArithmeticSelectedTemplate.S1;
                TxtS2 = XmlCHArithmeticSelectedTemplate.S2;
                TxtS3 = XmlCHArithmeticSelectedTemplate.S3;
                TxtS4_upper = XmlCHArithmeticSelectedTemplate.S4;
                // Values that match no entry leave the current selections as they are.
                if (CmbCaculationCH.Contains(XmlCHArithmeticSelectedTemplate.CaculationCH))
                {
                    CmbCaculationCH_selected = XmlCHArithmeticSelectedTemplate.CaculationCH;
                }
                CmbTolerance_selected = CmbTolerance.FirstOrDefault(item => item.Key == XmlCHArithmeticSelectedTemplate.Tolerance) ?? CmbTolerance_selected;
                // Peak mode is matched by key. For example, a template with Peakmode "01" selects
                // the second label.
                CmbPeakMode_selected = CmbPeakMode.FirstOrDefault(item => item.Key == XmlCHArithmeticSelectedTemplate.Peakmode) ?? CmbPeakMode_selected;
            }
        }

        private void GetInitTemplateSelected(string name)
        {
            if (name != null && XmlCHArithmeticsTemplate != null)
            {
                // The name is trimmed to match, because saved names are trimmed in
                // GetCHArithmeticOnForm.
                name = name.Trim();
                // There is no break, so when several templates share the name, the last one is
                // selected. The refresh runs for each match. Only the passed name is trimmed;
                // template names are compared exactly as loaded.
                foreach (var item in XmlCHArithmeticsTemplate)
                {
                    if (item.Name == name)
                    {
                        XmlCHArithmeticSelectedTemplate = item;
                    }
                }
            }
        }

        /// <summary>
        /// Save data to Xml file
        /// </summary>
        /// <param name="windows"></param>
        private void SaveCHArithmeticTemplate(Window windows)
        {
            try
            {
                // Also trims TxtName through its setter, so the form shows the trimmed name.
                var newXmlCHArithmetic = GetCHArithmeticOnForm();

                // Names come from the static list, which is reread from disk after each save, not
                // from the dialog's own collection. A null static list makes Select throw, and the
                // catch shows the save error.
                var templateNameSet = new HashSet<string>(XmlStaticData.XmlCHArithmeticsList.Select(item => item.Name));
                var messageBoxResult = MessageBoxResult.OK;
                // Asks only when the name belongs to a template other than the selected one. For
                // example, with "A" selected, saving as "A" overwrites without asking, while
                // saving as an existing "B" asks first.
                if (templateNameSet.Contains(newXmlCHArithmetic.Name)
                    && (XmlCHArithmeticSelectedTemplate == null || XmlCHArithmeticSelectedTemplate.Name != newXmlCHArithmetic.Name))
                {
                    // The static labels are set again before each box because other callers can
                    // change them. The hook is kept only for this one message box.
                    MessageBoxManager.OK = "OK";
                    MessageBoxManager.Cancel = "Cancel";
                    MessageBoxManager.Register();
                    messageBoxResult = MessageBox.Show(MessageBoxView.GetMessageOfKey("", "286_ConfirmDialog_03"), "", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                    MessageBoxManager.Unregister();
                }
                // Cancel, or closing the box by its title bar, returns before anything is written.
                if (messageBoxResult != MessageBoxResult.OK)
                {
                    return;
                }

                // The name becomes the file name, so characters that a file name cannot hold are
                // rejected before writing. This check runs after any overwrite confirmation.
                var validateResult = XMLHelper.ValidateFileNameContainInvalidCharacters(newXmlCHArithmetic.Name);
                if (!validateResult.IsValid)
                {
                    MessageBox.Show(validateResult.Message, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                _xmlHelper.WriteGenericDataToXml(newXmlCHArithmetic, XmlConstant.FOLDER_CH_ARITHMETIC_TEMPLATE_PATH, newXmlCHArithmetic.Name);
                // Rereads every template from the folder, so the static list matches the files for
                // the next name check and for other users of the list.
                XmlStaticData.XmlCHArithmeticsList = _xmlHelper.GetCHCalculateTemplateXmlData();

                // Searches the dialog's collection, which holds the objects loaded when it opened
                // plus those added here.
                var xmlCHArithmeticSaved = XmlCHArithmeticsTemplate.FirstOrDefault(item => item.Name == newXmlCHArithmetic.Name);
                if (xmlCHArithmeticSaved != null)
                {
                    // Updates the existing object in place so the collection holds no duplicate
                    // entry, and keeps it selected after sorting.
                    GetCHArithmeticOnForm(xmlCHArithmeticSaved);
                    XmlCHArithmeticsTemplate = new ObservableCollection<XmlCHArithmetic>(XmlCHArithmeticsTemplate.OrderBy(o => o.Name));
                    XmlCHArithmeticSelectedTemplate = xmlCHArithmeticSaved;
                }
                else
                {
                    XmlCHArithmeticsTemplate.Add(newXmlCHArithmetic);
                    XmlCHArithmeticsTemplate = new ObservableCollection<XmlCHArithmetic>(XmlCHArithmeticsTemplate.OrderBy(o => o.Name));
                    // A new template is added and the selection is cleared. The form keeps the
                    // saved values, so saving again under the same name finds it in the name set
                    // with no selection and asks for confirmation.
                    XmlCHArithmeticSelectedTemplate = null;
                }
                // Reached only after the write and the reread have both succeeded.
                MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception e)
            {
                _logger.Error("Error SaveCHArithmeticTemplate: " + e.Message);
                // Every failure in the save ends here with the same message, including a missing
                // tolerance or peak-mode selection.
                MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveError"), "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the template from the form. Throws when no tolerance or peak mode is selected;
        /// the save then shows the save error.
        /// </summary>
        private XmlCHArithmetic GetCHArithmeticOnForm(XmlCHArithmetic xmlCHArithmetic = null)
        {
            // A null or empty name is left as it is; a name of only spaces is trimmed to an empty
            // string.
            if (!string.IsNullOrEmpty(TxtName))
            {
                TxtName = TxtName.Trim();
            }
            // When an existing template is passed, its fields are overwritten in place and the
            // same instance is returned.
            if (xmlCHArithmetic == null) { xmlCHArithmetic = new XmlCHArithmetic(); }
            xmlCHArithmetic.Name = TxtName;
            xmlCHArithmetic.CaculationCH = CmbCaculationCH_selected;
            xmlCHArithmetic.ArithmeticExpression = TxtArithmeticExpression;
            xmlCHArithmetic.Gap = TxtGap;
            xmlCHArithmetic.Preset = TxtPreset_value;
            xmlCHArithmetic.S1 = TxtS1_lower;
            xmlCHArithmetic.S2 = TxtS2;
            xmlCHArithmetic.S3 = TxtS3;
            xmlCHArithmetic.S4 = TxtS4_upper;
            // Tolerance and peak mode are stored as list keys, which
            // RefreshCHArithmeticAfterSelectTheTemplate matches to select them again.
            xmlCHArithmetic.Tolerance = CmbTolerance_selected.Key;
            xmlCHArithmetic.Peakmode = CmbPeakMode_selected.Key;
            return xmlCHArithmetic;
        }

        #endregion
    }
}
