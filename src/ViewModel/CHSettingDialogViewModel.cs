/*
 * Backs the dialog that adds or edits one computed channel built from two device channels. The
 * constructor copies the non-computed channels out of the static MainScreenViewModel list and
 * fills the operation and tolerance lists. It then either picks the lowest free ID or loads the
 * edited channel into the form. Choosing a template replaces the value fields and the operation
 * but keeps the name and sources. SaveCHArithmetic writes the form onto the edited object or a new
 * one, adds a new one to both lists (the shared one under its lock), rewrites the file from the
 * whole list, and closes the window.
 */
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Utilities;
using SyveDex.Xml.Common;
using SyveDex.Xml.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SyveDex.ViewModel
{
    /// <summary>
    /// Dialog view model for adding (item null) or editing one computed channel: two source
    /// channels, the operation, name, gap, preset, S1..S4 and tolerance. OK stores it in the list
    /// and in ArithmeticsSetting.xml.
    /// </summary>
    public class CHSettingDialogViewModel : BaseViewModel
    {
        /// <summary>
        /// A computed channel's ID is this prefix and its number 1..16 as two digits ("CA01"), so
        /// it is 4 characters long like a device channel's ID and never equal to one.
        /// </summary>
        private const string ID_PREFIX = "CA";
        /// <summary>
        /// Upper bound of the ID search in the constructor: IDs run CA01..CA16, so at most 16
        /// computed channels can get an ID.
        /// </summary>
        private const int MAX_CH_ARITHMETIC = 16;

        /// <summary>
        /// The caller's collection of computed channels; OK adds a new channel to it and writes
        /// every entry in it to the file.
        /// </summary>
        private readonly ObservableCollection<CHArithmetic> _listCHArithmetic;
        /// <summary>
        /// Null when adding; when editing, the very object that OK changes in place.
        /// </summary>
        private readonly CHArithmetic _chArithmetic;
        /// <summary>
        /// Number of a new channel, found in the constructor; it stays 0 when editing, where only
        /// the edited object's own ID is used.
        /// </summary>
        private int _chId;
        private string _txtId;
        private string _txtName = string.Empty;
        /// <summary>
        /// Has no bound property: it is filled from the edited channel or a chosen template and
        /// handed on unchanged at OK.
        /// </summary>
        private string _arithmeticExpression;
        private string _txtGap;
        private string _txtPreset_value;
        private string _txtS1_lower;
        private string _txtS2;
        private string _txtS3;
        private string _txtS4_upper;
        private ObservableCollection<CH> _sourceCHList;
        private CH _sourceCH1_selected;
        private CH _sourceCH2_selected;
        private ObservableCollection<string> _cmbCaculationCH;
        private string _cmbCaculationCH_selected;
        private ObservableCollection<CboKeyValue> _cmbTolerance;
        private CboKeyValue _cmbTolerance_selected;
        private ObservableCollection<XmlCHArithmetic> _xmlCHArithmeticsTemplate;
        private XmlCHArithmetic _xmlCHArithmeticSelectedTemplate;

        public CHSettingDialogViewModel(ObservableCollection<CHArithmetic> listCHArithmetic, CHArithmetic chArithmetic)
        {
            try
            {
                _listCHArithmetic = listCHArithmetic;
                _chArithmetic = chArithmetic;
                // A snapshot of the templates in XmlStaticData at the moment the dialog opens.
                _xmlCHArithmeticsTemplate = new ObservableCollection<XmlCHArithmetic>(XmlStaticData.XmlCHArithmeticsList);
                // Sources and combo lists are filled before the edited channel is loaded, since
                // that load looks its values up in them.
                GetSourceCHList();
                GetInitDefaultComboboxs();
                InitCommand();
                // Null means add. With CA01 and CA03 in use, i = 1 and 3 are taken and 2 gives
                // CA02. If all 16 are in use, First throws, the catch only logs, and the dialog
                // opens with _chId 0 and no ID text.
                if (chArithmetic == null)
                {
                    // A new channel takes the lowest number whose ID is not in use.
                    _chId = Enumerable.Range(1, MAX_CH_ARITHMETIC).First(i => !listCHArithmetic.Any(item => item.ID_IFEJForCH == GetIdOfNumber(i)));
                    _txtId = GetIdOfNumber(_chId);
                }
                else
                {
                    RefreshFormFromCHArithmetic();
                }
            }
            catch (Exception e)
            {
                // Whatever was set up before the failure stays in place; the dialog is still
                // created.
                _logger.Error("CHSettingDialogViewModel " + e.Message);
            }
        }

        #region Command
        public ICommand SaveCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        private void InitCommand()
        {
            // CanExecute always returns true; the checks happen inside SaveCHArithmetic.
            SaveCommand = new RelayCommand<Window>((p) => { return true; }, (p) => SaveCHArithmetic(p));
            CloseCommand = new RelayCommand<Window>((p) => { return true; }, (p) => CloseWindow(p));
        }

        private void CloseWindow(Window window)
        {
            try
            {
                // Close runs first; Dispose runs only if Close returns without throwing, and
                // either failure is only logged.
                window.Close();
                Dispose();
            }
            catch (Exception e)
            {
                _logger.Error("Error " + e.Message);
            }
        }
        #endregion

        #region Notify Property

        public string TxtId
        {
            get { return _txtId; }
        }

        public string TxtName
        {
            get { return _txtName; }
            set { if (_txtName != value) { _txtName = value; OnPropertyChanged("TxtName"); } }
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
        /// Device channels of the connected units; a computed channel cannot be a source.
        /// </summary>
        public ObservableCollection<CH> SourceCHList { get { return _sourceCHList; } }

        public CH SourceCH1_selected
        {
            get { return _sourceCH1_selected; }
            set { if (_sourceCH1_selected != value) { _sourceCH1_selected = value; OnPropertyChanged("SourceCH1_selected"); } }
        }

        public CH SourceCH2_selected
        {
            get { return _sourceCH2_selected; }
            set { if (_sourceCH2_selected != value) { _sourceCH2_selected = value; OnPropertyChanged("SourceCH2_selected"); } }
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

        public ObservableCollection<XmlCHArithmetic> XmlCHArithmeticsTemplate
        {
            get { return _xmlCHArithmeticsTemplate; }
        }

        public XmlCHArithmetic XmlCHArithmeticSelectedTemplate
        {
            get { return _xmlCHArithmeticSelectedTemplate; }
            set
            {
                if (_xmlCHArithmeticSelectedTemplate != value)
                {
                    _xmlCHArithmeticSelectedTemplate = value;
                    OnPropertyChanged("XmlCHArithmeticSelectedTemplate");
                    RefreshFormAfterSelectTheTemplate();
                }
            }
        }
        #endregion

        #region Method

        private static string GetIdOfNumber(int chId)
        {
            // The two-digit format pads the number: 3 gives CA03, 16 gives CA16.
            return ID_PREFIX + chId.ToString("00");
        }

        private void GetSourceCHList()
        {
            _sourceCHList = new ObservableCollection<CH>();
            // The combined list is static and shared, so it is read under its own lock; the copy
            // made here does not follow later changes to that list.
            lock (MainScreenViewModel.listChAndCHArithmetics)
            {
                foreach (var ch in MainScreenViewModel.listChAndCHArithmetics)
                {
                    if (!(ch is CHArithmetic))
                    {
                        _sourceCHList.Add(ch);
                    }
                }
            }
        }

        private void GetInitDefaultComboboxs()
        {
            _cmbCaculationCH = new ObservableCollection<string> { "Add", "Sub", "Multiply", "Divide", "Max", "Min", "MaxMin" };
            _cmbTolerance = DropdownListDataHelper.Cmb_param_08_tolerance_jud_setting;
            // Writes the fields directly, with no change notification, because this runs in the
            // constructor before any binding.
            _cmbCaculationCH_selected = _cmbCaculationCH[0];
            // FirstOrDefault leaves the tolerance null if the helper's list is empty.
            _cmbTolerance_selected = _cmbTolerance.FirstOrDefault();
        }

        /// <summary>
        /// Gives the source channel with this ID; a source whose unit is not connected is kept in
        /// the list by its ID, so editing does not lose it.
        /// </summary>
        private CH GetSourceCH(string id)
        {
            var ch = _sourceCHList.FirstOrDefault(item => item.ID_IFEJForCH == id);
            // A null or empty ID gives null, so no source is selected.
            if (ch == null && !string.IsNullOrEmpty(id))
            {
                // The placeholder holds only the ID, which is exactly what OK writes back, so the
                // stored source stays the same.
                ch = new CH { ID_IFEJForCH = id };
                _sourceCHList.Add(ch);
            }
            return ch;
        }

        /// <summary>
        /// Fills the form from the channel being edited.
        /// </summary>
        private void RefreshFormFromCHArithmetic()
        {
            // Set on the field because TxtId has no setter; this runs in the constructor, before
            // binding.
            _txtId = _chArithmetic.ID_IFEJForCH;
            TxtName = _chArithmetic.Name;
            // Sources are restored only when exactly two IDs are stored; any other count leaves
            // both selectors empty, and OK then asks for them.
            if (_chArithmetic.ID_IFEJForCH_List != null && _chArithmetic.ID_IFEJForCH_List.Count == 2)
            {
                SourceCH1_selected = GetSourceCH(_chArithmetic.ID_IFEJForCH_List[0]);
                SourceCH2_selected = GetSourceCH(_chArithmetic.ID_IFEJForCH_List[1]);
            }
            // An operation name outside the list keeps the default first entry.
            if (CmbCaculationCH.Contains(_chArithmetic.CaculationCH))
            {
                CmbCaculationCH_selected = _chArithmetic.CaculationCH;
            }
            RefreshFormFromData(_chArithmetic);
        }

        /// <summary>
        /// Fills the values a template carries: expression, gap, preset, S1..S4 and tolerance.
        /// </summary>
        private void RefreshFormFromData(CHArithmetic chArithmetic)
        {
            _arithmeticExpression = chArithmetic.ArithmeticExpression;
            TxtGap = chArithmetic.Gap;
            TxtPreset_value = chArithmetic.Preset;
            TxtS1_lower = chArithmetic.S1;
            TxtS2 = chArithmetic.S2;
            TxtS3 = chArithmetic.S3;
            TxtS4_upper = chArithmetic.S4;
            // A tolerance key that matches no entry keeps the current selection, which is the
            // first entry set at start.
            CmbTolerance_selected = CmbTolerance.FirstOrDefault(item => item.Key == chArithmetic.Tolerance) ?? CmbTolerance_selected;
        }

        private void RefreshFormAfterSelectTheTemplate()
        {
            // Clearing the template selection leaves the form as it is.
            if (XmlCHArithmeticSelectedTemplate != null)
            {
                // Only form values and the hidden expression change here; the edited channel
                // itself is not touched until OK.
                var template = DataExtensionConverter.ConvertToCHArithmetic(XmlCHArithmeticSelectedTemplate, false);
                RefreshFormFromData(new CHArithmetic().CopyObjectArithmeticData(template));
                // The template's operation is taken too; the name and sources stay.
                if (CmbCaculationCH.Contains(template.CaculationCH))
                {
                    CmbCaculationCH_selected = template.CaculationCH;
                }
            }
        }

        /// <summary>
        /// OK: adds the new channel to the list and to the combined channel list, or changes the
        /// edited one in place (the same object is in the combined list and the sub-windows), then
        /// writes ArithmeticsSetting.xml as the delete path does.
        /// </summary>
        private void SaveCHArithmetic(Window window)
        {
            try
            {
                if (SourceCH1_selected == null || SourceCH2_selected == null)
                {
                    // Returns with the dialog open and nothing changed.
                    MessageBoxView.DisplayMessageBoxOfKey("ArithmeticSourceRequiredMessage", "");
                    return;
                }
                // When editing, the existing object keeps its CH_ID and ID; a new one takes the
                // number and ID found in the constructor.
                var chArithmetic = _chArithmetic ?? new CHArithmetic { CH_ID = _chId, ID_IFEJForCH = _txtId };
                // Null and empty names are stored as they are; "  Gauge  " is stored as "Gauge".
                chArithmetic.Name = string.IsNullOrEmpty(TxtName) ? TxtName : TxtName.Trim();
                // The two IDs are stored in selector order, the same order
                // RefreshFormFromCHArithmetic reads back into the two selectors.
                chArithmetic.ID_IFEJForCH_List = new List<string> { SourceCH1_selected.ID_IFEJForCH, SourceCH2_selected.ID_IFEJForCH };
                chArithmetic.CaculationCH = CmbCaculationCH_selected;
                chArithmetic.ArithmeticExpression = _arithmeticExpression;
                chArithmetic.Gap = TxtGap;
                chArithmetic.Preset = TxtPreset_value;
                chArithmetic.S1 = TxtS1_lower;
                chArithmetic.S2 = TxtS2;
                chArithmetic.S3 = TxtS3;
                chArithmetic.S4 = TxtS4_upper;
                chArithmetic.Tolerance = CmbTolerance_selected.Key;
                // Only a new channel is added; an edited one is already in both lists.
                if (_chArithmetic == null)
                {
                    _listCHArithmetic.Add(chArithmetic);
                    Utility.SortObservableCollection(_listCHArithmetic);
                    // The same lock GetSourceCHList takes on the shared list.
                    lock (MainScreenViewModel.listChAndCHArithmetics)
                    {
                        MainScreenViewModel.listChAndCHArithmetics.Add(chArithmetic);
                    }
                }

                // The whole list is written, not only this channel, so the file matches
                // _listCHArithmetic after the write.
                var xmlAritmeticsSetting = new XmlAritmeticsSetting();
                xmlAritmeticsSetting.Arithmetics = new List<XmlCHArithmetic>();
                foreach (var arithmeticsSetting in _listCHArithmetic)
                {
                    xmlAritmeticsSetting.Arithmetics.Add(DataExtensionConverter.ConvertToXmlCHArithmetic(arithmeticsSetting, false));
                }
                XMLHelper.Instance.WriteGenericDataToXml<XmlAritmeticsSetting>(xmlAritmeticsSetting,
                    XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH, "ArithmeticsSetting.xml");
                XMLHelper.Instance.GetArithmeticsSettingListFromXmlData();

                // The window closes only when every step above succeeded; an exception is logged
                // and the dialog stays open.
                CloseWindow(window);
            }
            catch (Exception e)
            {
                _logger.Error("SaveCHArithmetic " + e.Message);
            }
        }

        #endregion
    }
}
