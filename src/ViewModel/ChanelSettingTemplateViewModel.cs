/*
 * Edits one channel template (name, ID, preset value, set values S1 to S4 and a peak mode) and
 * saves it as an XML file. Construction pauses each connected USB module's wait handle and stops
 * the Chart.dt timer; CloseWindow, or a failure during construction, resumes them. Templates are
 * copied from XmlStaticData.XmlCHesList into XmlCHesTemplate, and selecting one fills the form
 * properties from it. Saving builds an XmlCH from the form, writes it, reloads the static list
 * from disk and updates the sorted collection, asking first when it would overwrite a template
 * other than the selected one.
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
using System.Windows.Media.Animation;
using SyveDex.View.SubWindows;
using SyveDex.Services;

namespace SyveDex.ViewModel
{
    public class ChanelSettingTemplateViewModel : BaseViewModel
    {
        /// <summary>
        /// Form values are held as the strings entered; nothing here parses or range-checks them.
        /// </summary>
        private string _txtCH1_Id;
        private string _txtCH1_S4_upper;
        private string _txtCH1_S3;
        private string _txtCH1_S2;
        private string _txtCH1_S1_lower;
        private string _txtCH1_Preset_value;
        private ObservableCollection<CboKeyValue> _cmbCH1_peakMode;
        private CboKeyValue _cmbCH1_PeakMode_selected;
        private XMLHelper _xmlHelper = XMLHelper.Instance;

        private string _txtCH1_name = string.Empty;
        private ObservableCollection<XmlCH> _xmlCHesTemplate;
        private XmlCH _xmlCH1_SelectedTemplate;
        /// <summary>
        /// Peak modes are loaded before the named template is selected, because selecting a
        /// template looks up its Peakmode among CmbCH1_peakMode's keys. XmlCHesTemplate is a new
        /// collection over the same XmlCH objects as the static list. If setup throws, the wait
        /// handles and timer are resumed here and the exception is swallowed; otherwise they stay
        /// paused until CloseWindow.
        /// </summary>
        [Obsolete]
        public ChanelSettingTemplateViewModel(string name)
        {
            try
            {
                foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    mIF.waitHandle.Reset();
                }
                Chart.dt.Stop();
                _xmlCHesTemplate = new ObservableCollection<XmlCH>();
                if (XmlStaticData.XmlCHesList != null)
                {
                    XmlStaticData.XmlCHesList.ForEach(item => { _xmlCHesTemplate.Add(item); });
                }
                GetInitDefaultComboboxs();
                InitCommandCH();
                GetInitTemplateSelected(name);
            }
            catch (Exception)
            {
                foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    mIF.waitHandle.Set();
                }
                Chart.dt.Start();
            }


        }

        #region Command
        /// <summary>
        /// Command for save by click button CounterSetting
        /// </summary>
        public ICommand SaveCH1TemplateCommand { get; set; }

        public ICommand CloseCommand { get; set; }
        /// <summary>
        /// Init Command for screen
        /// </summary>
        [Obsolete]
        private void InitCommandCH()
        {
            // Both commands are always enabled and take the dialog Window as their parameter.
            SaveCH1TemplateCommand = new RelayCommand<Window>((p) => { return true; }, (p) => SaveCH1_Template(p));
            CloseCommand = new RelayCommand<Window>((p) => { return true; }, (p) => CloseWindow(p));
        }

        /// <summary>
        /// The finally block resumes the module wait handles and the Chart.dt timer even when
        /// closing or disposing throws.
        /// </summary>
        private void CloseWindow(Window window)
        {
            try
            {

                window.Close();
                Dispose();
            }
            catch (Exception e)
            {
                _logger.Error("Error " + e.Message);
            }
            finally {
                foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    mIF.waitHandle.Set();
                }
                Chart.dt.Start();
            }
        }

        #endregion

        #region Notify Property

        public ObservableCollection<CboKeyValue> CmbCH1_peakMode
        {
            get { return _cmbCH1_peakMode; }
            set { if (_cmbCH1_peakMode != value) { _cmbCH1_peakMode = value; OnPropertyChanged("CmbCH1_PeakMode"); } }
        }

        public CboKeyValue CmbCH1_PeakMode_selected
        {
            get { return _cmbCH1_PeakMode_selected; }
            set
            {
                // A value is taken only when nothing is selected yet, or when both are non-null
                // with different Keys; setting null over a selection, or an item with the same
                // Key, changes nothing and raises no notification.
                if (_cmbCH1_PeakMode_selected != null && value != null && _cmbCH1_PeakMode_selected.Key != value.Key)
                {
                    _cmbCH1_PeakMode_selected = value; OnPropertyChanged("CmbCH1_PeakMode_selected");
                }
                else if (_cmbCH1_PeakMode_selected == null)
                {
                    _cmbCH1_PeakMode_selected = value; OnPropertyChanged("CmbCH1_PeakMode_selected");
                }
            }
        }
        public ObservableCollection<XmlCH> XmlCHesTemplate
        {
            get { return _xmlCHesTemplate; }
            set { if (_xmlCHesTemplate != value) { _xmlCHesTemplate = value; OnPropertyChanged("XmlCHesTemplate"); } }
        }

        public XmlCH XmlCH1_SelectedTemplate
        {
            get { return _xmlCH1_SelectedTemplate; }
            set
            {
                if (_xmlCH1_SelectedTemplate != value)
                {
                    _xmlCH1_SelectedTemplate = value;
                    OnPropertyChanged("XmlCH1_SelectedTemplate");
                    // A change to null is stored and announced too, but the form is refilled only
                    // for a non-null template, so clearing the selection leaves the form as it
                    // was.
                    RefreshChAfterSelectTheTemplate();
                }
            }
        }

        public string TxtCH1_Id
        {
            get { return _txtCH1_Id; }
            set
            {
                if (_txtCH1_Id != value)
                {
                    _txtCH1_Id = value; OnPropertyChanged("TxtCH1_Id");
                }
            }
        }

        public string TxtCH1_S4_upper
        {
            get { return _txtCH1_S4_upper; }
            set
            {
                if (_txtCH1_S4_upper != value)
                {
                    _txtCH1_S4_upper = value; OnPropertyChanged("TxtCH1_S4_upper");
                }
            }
        }

        public string TxtCH1_name
        {
            get { return _txtCH1_name; }
            set
            {
                if (_txtCH1_name != value)
                {
                    _txtCH1_name = value; OnPropertyChanged("TxtCH1_name");
                }
            }
        }

        public string TxtCH1_S3
        {
            get { return _txtCH1_S3; }
            set
            {
                if (_txtCH1_S3 != value)
                {
                    _txtCH1_S3 = value; OnPropertyChanged("TxtCH1_S3");
                }
            }
        }

        public string TxtCH1_S2
        {
            get { return _txtCH1_S2; }
            set
            {
                if (_txtCH1_S2 != value)
                {
                    _txtCH1_S2 = value; OnPropertyChanged("TxtCH1_S2");
                }
            }
        }

        public string TxtCH1_S1_lower
        {
            get { return _txtCH1_S1_lower; }
            set
            {
                if (_txtCH1_S1_lower != value)
                {
                    _txtCH1_S1_lower = value; OnPropertyChanged("TxtCH1_S1_lower");
                }
            }
        }

        public string TxtCH1_Preset_value
        {
            get { return _txtCH1_Preset_value; }
            set
            {
                if (_txtCH1_Preset_value != value)
                {
                    _txtCH1_Preset_value = value; OnPropertyChanged("TxtCH1_Preset_value");
                }
            }
        }
        #endregion

        #region Method

        private void GetCH1_PeakModes()
        {
            var fromKeyNumber = 164;
            var toKeyNumber = 167;
            var keyNumber = 90;
            // The helper fills the backing field directly, so no change notification is raised for
            // the list.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmbCH1_peakMode, fromKeyNumber, toKeyNumber, keyNumber, 0, "_CounterSettingDialog_", true);
            if (_cmbCH1_peakMode != null)
            {
                for (var i = 0; i < _cmbCH1_peakMode.Count; i++)
                {
                    // Keys are rewritten as a zero-prefixed position, so the third entry gets
                    // "02"; template Peakmode values are compared with these keys.
                    _cmbCH1_peakMode[i].Key = "0" + i.ToString();
                }
            }

        }

        /// <summary>
        /// Get the set of template names
        /// </summary>
        /// <param name="xmlCHesList"></param>
        private HashSet<string> GetCHTemplateNameList(List<XmlCH> xmlCHesList)
        {
            // The default string comparer is ordinal and case-sensitive, so "Abc" and "abc" are
            // distinct names, while exact repeats collapse to one.
            var nameSet = new HashSet<string>();
            foreach (var elmt in xmlCHesList)
            {
                nameSet.Add(elmt.Name);
            }
            return nameSet;
        }
        private void RefreshChAfterSelectTheTemplate()
        {
            // If no peak mode's Key equals the template's Peakmode, the previous peak-mode
            // selection stays.
            if (XmlCH1_SelectedTemplate != null)
            {

                TxtCH1_name = XmlCH1_SelectedTemplate.Name;
                TxtCH1_Preset_value = XmlCH1_SelectedTemplate.Preset;
                TxtCH1_S1_lower = XmlCH1_SelectedTemplate.S1;
                TxtCH1_S2 = XmlCH1_SelectedTemplate.S2;
                TxtCH1_S3 = XmlCH1_SelectedTemplate.S3;
                TxtCH1_S4_upper = XmlCH1_SelectedTemplate.S4;
                foreach (var peakmode in CmbCH1_peakMode)
                {
                    if (peakmode.Key == XmlCH1_SelectedTemplate.Peakmode)
                    {
                        CmbCH1_PeakMode_selected = peakmode;
                    }
                }
            }
        }
        /// <summary>
        /// Get list of combobox on this window
        /// </summary>
        private void GetInitDefaultComboboxs()
        {
            GetCH1_PeakModes();
            GetComboboxSelectedDefault();
        }

        private void GetComboboxSelectedDefault()
        {
            if (CmbCH1_peakMode.Count > 0)
            {
                // Sets the field directly, skipping the setter's rules and notification, so the
                // first peak mode is the default before any template is applied.
                _cmbCH1_PeakMode_selected = CmbCH1_peakMode[0];
            }
        }

        private void GetInitTemplateSelected(string name)
        {
            // The trimmed name must equal a template Name exactly; if several match, the last one
            // stays selected, and a null name leaves the form at its defaults.
            if (name != null && XmlCHesTemplate != null)
            {
                name = name.Trim();
                foreach (var item in XmlCHesTemplate)
                {
                    if (item.Name == name)
                    {
                        XmlCH1_SelectedTemplate = item;
                    }
                }
            }
        }

        /// <summary>
        /// Save data to Xml file
        /// </summary>
        /// <param name="windows"></param>
        [Obsolete]
        private void SaveCH1_Template(Window windows)
        {
            try
            {
                // A fresh XmlCH, so the form's values are not yet written into any listed template
                // object.
                var newXmlCH = GetCh1OnForm();

                // Existence is checked against the list read from disk, not the on-screen
                // collection.
                var templateNameSet = GetCHTemplateNameList(XmlStaticData.XmlCHesList);

                if (XmlCHesTemplate == null) { XmlCHesTemplate = new ObservableCollection<XmlCH>(); }
                if (templateNameSet.Contains(newXmlCH.Name))
                {
                    var message = MessageBoxView.GetMessageOfKey("", "286_ConfirmDialog_03");
                    // Starts as OK so that re-saving the selected template skips the prompt; only
                    // a name belonging to another template asks for confirmation.
                    var messageBoxResult = System.Windows.MessageBoxResult.OK;
                    if (XmlCH1_SelectedTemplate == null || XmlCH1_SelectedTemplate.Name != newXmlCH.Name)
                    {
                        MessageBoxManager.OK = "OK";
                        MessageBoxManager.Cancel = "Cancel";
                        MessageBoxManager.Register();
                        messageBoxResult = System.Windows.MessageBox.Show(message, "", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning);
                        MessageBoxManager.Unregister();
                    }
                    if (messageBoxResult == System.Windows.MessageBoxResult.OK)
                    {
                        // テンプレートファイル名のバリデーション
                        var validateResult = XMLHelper.ValidateFileNameContainInvalidCharacters(newXmlCH.Name);

                        // NG
                        if (!validateResult.IsValid)
                        {
                            // An invalid file name stops the save after this warning and nothing
                            // is written.
                            System.Windows.MessageBox.Show(validateResult.Message, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        // OK
                        else
                        {
                            // The template name is also the file name in the template folder, so
                            // saving an existing name replaces that file.
                            XMLHelper.Instance.WriteGenericDataToXml(newXmlCH, XmlConstant.FOLDER_CH_TEMPLATE_PATH, newXmlCH.Name);
                            XmlStaticData.XmlCHesList = _xmlHelper.GetCHTemplateListFromXmlData(false);

                            for (int i = 0; i < XmlCHesTemplate.Count; i++)
                            {
                                if (XmlCHesTemplate[i].Name == newXmlCH.Name)
                                {
                                    // Copies the form into the existing collection object instead
                                    // of adding newXmlCH, so the collection keeps one entry for
                                    // this name.
                                    var xmlCHSaved = GetCh1OnForm(XmlCHesTemplate[i]);
                                    // Re-sorting replaces the collection, so the saved template is
                                    // re-selected by object, not by index i.
                                    XmlCHesTemplate = new ObservableCollection<XmlCH>(XmlCHesTemplate.OrderBy(o => o.Name));
                                    // If xmlCHSaved is already selected, the setter does nothing;
                                    // otherwise selecting it refills the form with the values just
                                    // saved.
                                    XmlCH1_SelectedTemplate = xmlCHSaved;
                                }
                            }

                            System.Windows.MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
                else
                {
                    // テンプレートファイル名のバリデーション
                    var validateResult = XMLHelper.ValidateFileNameContainInvalidCharacters(newXmlCH.Name);

                    // NG
                    if (!validateResult.IsValid)
                    {
                        System.Windows.MessageBox.Show(validateResult.Message, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    // OK
                    else
                    {
                        XMLHelper.Instance.WriteGenericDataToXml(newXmlCH, XmlConstant.FOLDER_CH_TEMPLATE_PATH, newXmlCH.Name);

                        XmlStaticData.XmlCHesList = _xmlHelper.GetCHTemplateListFromXmlData(false);
                        if (XmlCHesTemplate != null)
                        {
                            // The new template is added, the list re-sorted by Name and the
                            // selection cleared; a cleared selection does not refill, so the form
                            // keeps the saved values.
                            XmlCHesTemplate.Add(newXmlCH);
                            XmlCHesTemplate = new ObservableCollection<XmlCH>(XmlCHesTemplate.OrderBy(i => i.Name));
                            XmlCH1_SelectedTemplate = null;
                        }
                        else
                        {

                            XmlCHesTemplate = new ObservableCollection<XmlCH>();
                            XmlCHesTemplate.Add(newXmlCH);
                            XmlCH1_SelectedTemplate = null;
                        }
                        System.Windows.MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while building, writing or reloading is logged and reported with the
                // save-error message, and the dialog stays open.
                _logger.Error("Error SaveCH1_Template: " + e.Message);
                System.Windows.MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveError"), "", MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }

        /// <summary>
        /// Trims TxtCH1_name through its setter, so the form shows the trimmed name too, then
        /// copies every form value into xmlCH, or into a new XmlCH when none is passed; an existing
        /// template passed in is changed in place. Peakmode comes from the selected item's Key, so
        /// a peak mode must be selected.
        /// </summary>
        private XmlCH GetCh1OnForm(XmlCH xmlCH = null)
        {
            if (!string.IsNullOrEmpty(TxtCH1_name))
            {
                TxtCH1_name = TxtCH1_name.Trim();
            }
            if (xmlCH == null) { xmlCH = new XmlCH(); }
            xmlCH.ID = TxtCH1_Id;
            xmlCH.Name = TxtCH1_name;
            xmlCH.Peakmode = CmbCH1_PeakMode_selected.Key;
            xmlCH.Preset = TxtCH1_Preset_value;
            xmlCH.S1 = TxtCH1_S1_lower;
            xmlCH.S2 = TxtCH1_S2;
            xmlCH.S3 = TxtCH1_S3;
            xmlCH.S4 = TxtCH1_S4_upper;
            return xmlCH;
        }

        #endregion
    }
}
