/*
 * Drives a settings dialog for one counter of a connected interface unit. It holds combobox lists
 * and selections for the counter's numbered parameters, plus text, enable and colour state for its
 * two channel tabs. The constructor pauses the unit through its waitHandle, stops the chart timer
 * and sends a WDA command. CloseWindow or HandleWindowClosing sends WDA again and resumes both.
 * ModuleIFCurrent and EJCounterSelectedId, which every handler shares, pick the counter that
 * device commands address. Handlers queue command strings, write them to the unit, read the values
 * back, and refill the form from the counter object.
 */
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Services;
using SyveDex.Utilities;
using SyveDex.Xml.Common;
using SyveDex.Xml.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SyveDex.ViewModel
{
    public partial class CounterSettingViewModel : BaseViewModel
    {
        #region Constructor

        #region Cmb Tolerance selected
        /// <summary>
        /// Parameter 08 keys, compared as exact strings with the selected entry's Key in
        /// HandleEnableByToleranceJudSettingForCH and CHToleranceSettingApply. A key such as "0" or
        /// "1" matches neither, so every limit box is then turned off.
        /// </summary>
        private const string TOLERANCE_SELECTED_0 = "00";
        private const string TOLERANCE_SELECTED_1 = "01";
        #endregion

        #region Cmb DisplayMode Selected
        private const string DISPLAY_MODE_SELECTED_5 = "05";
        private const string DISPLAY_MODE_SELECTED_6 = "06";
        private const string DISPLAY_MODE_SELECTED_7 = "07";
        #endregion

        #region CH1

        #region Top area
        /// <summary>
        /// Backing fields of the CH1 tab's text boxes. Limits and preset stay as the typed strings
        /// until CHToleranceSettingApply converts them with the selected unit, so nothing here
        /// checks whether they are numbers.
        /// </summary>
        private string _txtCH1_Id;
        private string _txtCH1_S4_upper;
        private string _txtCH1_S3;
        private string _txtCH1_S2;
        private string _txtCH1_S1_lower;
        private string _txtCH1_Preset_value;

        #region CboKeyValue
        /// <summary>
        /// Starts empty, not null. It is both the name a CH1 channel template is saved under and
        /// the name CHApply gives the channel. Handlers that refresh from the device restore it
        /// afterwards.
        /// </summary>
        private string _txtCH1_name = string.Empty;
        #endregion
        #endregion

        #region Middle area
        /// <summary>
        /// Peak mode list from GetPeakModes, whose keys are rewritten by position. It is kept apart
        /// from CH2's list so each tab can select on its own.
        /// </summary>
        private ObservableCollection<CboKeyValue> _cmbCH1_peakMode;
        /// <summary>
        /// Replaced only through CmbCH1_PeakMode_selected, whose setter compares keys, except in
        /// GetComboboxSelectedDefault, which writes the field directly.
        /// </summary>
        private CboKeyValue _cmbCH1_PeakMode_selected;
        #endregion

        #endregion

        #region CH2

        #region Top area
        /// <summary>
        /// CH2 counterparts of the CH1 fields above, used the same way by the shared handlers and
        /// by FillFormFromEjcounter for channel ID 2.
        /// </summary>
        private string _txtCH2_Id;
        private string _txtCH2_S4_upper;
        private string _txtCH2_S3;
        private string _txtCH2_S2;
        private string _txtCH2_S1_lower;
        private string _txtCH2_Preset_value;


        #region CboKeyValue
        /// <summary>
        /// Starts empty like the CH1 name. It is the CH2 template name and the name CH2Apply gives
        /// channel 2.
        /// </summary>
        private string _txtCH2_name = string.Empty;
        #endregion

        #endregion

        #region Middle area
        /// <summary>
        /// CH2's own peak mode list, built by a separate GetPeakModes call so its entries are not
        /// CH1's objects.
        /// </summary>
        private ObservableCollection<CboKeyValue> _cmbCH2_peakMode;
        private CboKeyValue _cmbCH2_PeakMode_selected;
        #endregion

        #endregion

        #region CH text properties

        /// <summary>
        /// Set by EJCounterSelectedSetting to the unit ID, counter ID and digit "1" joined as text,
        /// e.g. "3021" for unit 3 and counter "02".
        /// </summary>
        public string TxtCH1_Id
        {
            get { return _txtCH1_Id; }
            set { if (_txtCH1_Id != value) { _txtCH1_Id = value; OnPropertyChanged("TxtCH1_Id"); } }
        }

        /// <summary>
        /// Overwritten by FillFormFromEjcounter with the device's channel name on every refresh.
        /// Apply and SendCommandsAndRefreshChannels save it first and put it back after their
        /// read-back.
        /// </summary>
        public string TxtCH1_name
        {
            get { return _txtCH1_name; }
            set { if (_txtCH1_name != value) { _txtCH1_name = value; OnPropertyChanged("TxtCH1_name"); } }
        }

        /// <summary>
        /// Upper limit as typed. CHToleranceSettingApply sends it as SS4 whenever parameter 08 is
        /// "00" or "01".
        /// </summary>
        public string TxtCH1_S4_upper
        {
            get { return _txtCH1_S4_upper; }
            set { if (_txtCH1_S4_upper != value) { _txtCH1_S4_upper = value; OnPropertyChanged("TxtCH1_S4_upper"); } }
        }

        /// <summary>
        /// Sent as SS3 only when parameter 08 is "01". Otherwise its box is disabled and greyed by
        /// HandleEnableByToleranceJudSettingForCH.
        /// </summary>
        public string TxtCH1_S3
        {
            get { return _txtCH1_S3; }
            set { if (_txtCH1_S3 != value) { _txtCH1_S3 = value; OnPropertyChanged("TxtCH1_S3"); } }
        }

        public string TxtCH1_S2
        {
            get { return _txtCH1_S2; }
            set { if (_txtCH1_S2 != value) { _txtCH1_S2 = value; OnPropertyChanged("TxtCH1_S2"); } }
        }

        /// <summary>
        /// Lower limit as typed, sent as SS1 under the same parameter 08 codes as S4.
        /// </summary>
        public string TxtCH1_S1_lower
        {
            get { return _txtCH1_S1_lower; }
            set { if (_txtCH1_S1_lower != value) { _txtCH1_S1_lower = value; OnPropertyChanged("TxtCH1_S1_lower"); } }
        }

        /// <summary>
        /// Preset value as typed. SaveCHTemplate checks it with ValidatePreset before a CH1
        /// template is written.
        /// </summary>
        public string TxtCH1_Preset_value
        {
            get { return _txtCH1_Preset_value; }
            set { if (_txtCH1_Preset_value != value) { _txtCH1_Preset_value = value; OnPropertyChanged("TxtCH1_Preset_value"); } }
        }

        /// <summary>
        /// Built with the same base as TxtCH1_Id but ending in "2", e.g. "3022".
        /// </summary>
        public string TxtCH2_Id
        {
            get { return _txtCH2_Id; }
            set { if (_txtCH2_Id != value) { _txtCH2_Id = value; OnPropertyChanged("TxtCH2_Id"); } }
        }

        /// <summary>
        /// Filled from channel ID 2 on refresh and restored after handler read-backs, like the CH1
        /// name.
        /// </summary>
        public string TxtCH2_name
        {
            get { return _txtCH2_name; }
            set { if (_txtCH2_name != value) { _txtCH2_name = value; OnPropertyChanged("TxtCH2_name"); } }
        }

        /// <summary>
        /// CH2 upper limit, sent as SS4 with channel digit "2".
        /// </summary>
        public string TxtCH2_S4_upper
        {
            get { return _txtCH2_S4_upper; }
            set { if (_txtCH2_S4_upper != value) { _txtCH2_S4_upper = value; OnPropertyChanged("TxtCH2_S4_upper"); } }
        }

        public string TxtCH2_S3
        {
            get { return _txtCH2_S3; }
            set { if (_txtCH2_S3 != value) { _txtCH2_S3 = value; OnPropertyChanged("TxtCH2_S3"); } }
        }

        public string TxtCH2_S2
        {
            get { return _txtCH2_S2; }
            set { if (_txtCH2_S2 != value) { _txtCH2_S2 = value; OnPropertyChanged("TxtCH2_S2"); } }
        }

        /// <summary>
        /// CH2 lower limit, sent as SS1 with channel digit "2".
        /// </summary>
        public string TxtCH2_S1_lower
        {
            get { return _txtCH2_S1_lower; }
            set { if (_txtCH2_S1_lower != value) { _txtCH2_S1_lower = value; OnPropertyChanged("TxtCH2_S1_lower"); } }
        }

        /// <summary>
        /// CH2 preset. SaveCHTemplate validates it with isCh1 false before writing a CH2 template.
        /// </summary>
        public string TxtCH2_Preset_value
        {
            get { return _txtCH2_Preset_value; }
            set { if (_txtCH2_Preset_value != value) { _txtCH2_Preset_value = value; OnPropertyChanged("TxtCH2_Preset_value"); } }
        }

        #endregion

        /// <summary>
        /// GetChId maps this exact text to channel digit "1". CHToleranceSettingApply compares
        /// against it to choose the CH1 boxes, and CH1NAME exposes the same text.
        /// </summary>
        private const string CH1_NAME = "CH1";
        public string CH1NAME { get; } = CH1_NAME;

        /// <summary>
        /// GetChId maps this text to channel digit "2". Any other text makes the channel handlers
        /// return without sending.
        /// </summary>
        private const string CH2_NAME = "CH2";
        public string CH2NAME { get; } = CH2_NAME;

        private readonly XMLHelper xmlHelper = XMLHelper.Instance;
        /// <summary>
        /// True from the end of a successful opening WDA until a close path sends WDA again.
        /// CloseWindow and HandleWindowClosing each clear it before sending, so only the first
        /// close sends the command.
        /// </summary>
        private bool isLedOn = false;

        private string arbitary_id = string.Empty;
        private string originDetect = string.Empty;
        /// <summary>
        /// Backing field of EjcounterName, the name SaveEjcounterTemplate trims and writes under.
        /// </summary>
        private string _ejcounterName = string.Empty;

        /// <summary>
        /// Opens the dialog on one counter. With a unit, it pauses the unit, loads templates and
        /// combobox lists, selects the unit and its counter (which fills the form), creates the
        /// commands and sends the opening WDA. Without a unit, it only creates the commands. An
        /// exception anywhere is logged and skips the rest of the setup.
        /// </summary>
        [Obsolete]
        public CounterSettingViewModel(ModuleIF moduleIFCurrent, string ejCounterSelectedId,
            CH ch = null, bool isOnlyChSetting = false)
        {
            try
            {
                // In channel-only mode the module and counter are looked up from the channel's
                // IF/EJ ID, which replaces the passed-in module and counter ID. The tab index then
                // follows the channel: ID 1 selects index 1 and any other ID selects index 2.
                if (ch != null && isOnlyChSetting)
                {
                    // Receives the channel found for the passed channel's IF/EJ ID, next to the
                    // module and counter ID that replace the arguments.
                    CH chSelected = null;
                    Utility.GetModuleIFandEjcounterByID_IFEJForChOfChanel(ch.ID_IFEJForCH, out moduleIFCurrent,
                        out ejCounterSelectedId, out chSelected);

                    // When no channel is found, SelectedIndex keeps its default of 0, so the
                    // dialog opens on the counter tab.
                    if (chSelected != null)
                    {
                        if (chSelected.ID == 1)
                        {
                            SelectedIndex = 1;
                        }
                        else
                        {
                            SelectedIndex = 2;
                        }
                    }
                }

                // A null unit, whether passed in or not found from the channel, takes the else
                // branch. isLedOn then stays false, and CloseWindow only closes the window.
                if (moduleIFCurrent != null)
                {
                    // Reset closes the unit's wait handle so whatever waits on it stops while the
                    // dialog writes to the port. The chart timer stops in the same locked block,
                    // and the close paths reverse both under the same lock.
                    lock (moduleIFCurrent.waitHandle)
                    {
                        moduleIFCurrent.waitHandle.Reset();
                        View.SubWindows.Chart.dt.Stop();
                    }

                    // From here on ModuleIFCurrent and EJCounterSelectedId are the target of every
                    // command string and lookup.
                    ModuleIFCurrent = moduleIFCurrent;
                    EJCounterSelectedId = ejCounterSelectedId;
                    // Both IDs start equal. Apply moves the last-apply copy to the ID in use after
                    // writing.
                    EJCounterSelectedIdLastApply = EJCounterSelectedId;

                    // New lists for each dialog instance. The three template lists below are
                    // copies of the static XmlStaticData lists, so adding to them leaves the
                    // shared lists as they are.
                    _eJCountersSettingList = new ObservableCollection<EJCounter>();
                    _xmlCHesSetting = new ObservableCollection<XmlCH>();
                    _xmlCHArithmeticsSetting = new ObservableCollection<XmlCHArithmetic>();

                    _xmlEJCountersTemplate = new ObservableCollection<XmlEJCounter>();
                    _xmlCHesTemplate = new ObservableCollection<XmlCH>();
                    _xmlCHArithmeticsTemplate = new ObservableCollection<XmlCHArithmetic>();

                    // Copies the counter templates one by one into the dialog's own list, keeping
                    // the static list's order.
                    XmlStaticData.XmlEJCountersList.ForEach(item =>
                    {
                        _xmlEJCountersTemplate.Add(item);
                    });

                    XmlStaticData.XmlCHesList.ForEach(item => _xmlCHesTemplate.Add(item));

                    XmlStaticData.XmlCHArithmeticsList.ForEach(item => _xmlCHArithmeticsTemplate.Add(item));

                    // The steps below read the combobox lists and selections: GetItemByKey,
                    // Cmb_param_19_arbitary_id[0] and the parameter 08 key. This setup therefore
                    // has to come first.
                    GetInitDefaultComboboxs();
                    // Default selections are written to the fields without going through the
                    // setters, so the S1 to S4 enable state has to be computed here once.
                    HandleEnableByToleranceJudSettingForCH();

                    //Get List Module IF connecting
                    GetIfDevicesConnecting();

                    // Default get from previous applied
                    GetIFSelectedDeviceData();
                    // Commands are created only after the data load. If the load throws, the catch
                    // is reached with no commands bound.
                    InitCommandEjcounter();
                    InitCommandCH();

                    // Unit selection in the form decides which resolution list is visible.
                    GetForVisbleOrHidenEjcounterControls();

                    if (ModuleIFCurrent != null)
                    {
                        //WDA,S+MD,<R/W>
                        string command = "WDA,0{0}1";
                        // The counter ID goes between "0" and the channel digit "1", e.g. counter
                        // "02" gives "WDA,0021".
                        command = string.Format(command, EJCounterSelectedId);

                        SendCommandToWriteDevice(command);
                    }

                    // Set only after the send returned. If the send throws, the flag stays false
                    // and no close path sends WDA a second time.
                    isLedOn = true;
                }
                else
                {
                    // Without a unit, no pause, no lists and no WDA happen. Only the commands
                    // exist, so the buttons bind but device handlers would fail inside their own
                    // catches.
                    InitCommandEjcounter();
                    InitCommandCH();
                }
            }
            catch (Exception ex)
            {
                // Construction never throws to the caller. A failure is only logged, and the
                // dialog opens with whatever was set up before it.
                _logger.Error($"Error {ex.Message}");
            }
        }

        #endregion

        #region Private/ Properties

        #region Properties BaseClass

        /// <summary>
        /// Defaults to 0, the counter tab. Only the channel-only constructor path changes it.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// Tab shown: 0 the counter, 1 CH1, 2 CH2.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { if (selectedIndex != value) { selectedIndex = value; OnPropertyChanged("SelectedIndex"); } }
        }
        #endregion

        #region Ejcounter
        /// <summary>
        /// Plain auto-properties that raise no change notification, so they must be assigned before
        /// the view reads them. The constructor assigns them on both branches.
        /// </summary>
        public ICommand ApplyCommand { get; set; }
        public ICommand ParamInitCommand { get; set; }
        public ICommand OriginInitCommand { get; set; }
        public ICommand GetDeviceSettingCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand SaveEjcounterTemplateCommand { get; set; }
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand GetIFFileSettingCommand { get; set; }

        #region CH1

        #region Top area

        /// <summary>
        /// Created by InitCommandCH. The CH1 and CH2 buttons share handlers, and the handlers that
        /// take a string get the channel from it through GetChId.
        /// </summary>
        public ICommand CH1ApplyCommand { get; set; }
        public ICommand SaveCH1TemplateCommand { get; set; }
        public ICommand CH1ToleranceSettingCommand { get; set; }
        public ICommand CH1DisplayIdCommand { get; set; }
        public ICommand CH1ZeroSetCommand { get; set; }
        public ICommand CH1PresetExecutionCommand { get; set; }
        public ICommand CH1PresetZeroCommand { get; set; }
        public ICommand CH1PresetClearCommand { get; set; }
        public ICommand CH1PresetSettingCommand { get; set; }

        #endregion

        #region Middle area
        /// <summary>
        /// All start enabled. HandleEnableByToleranceJudSettingForCH then sets the S1 to S4 and
        /// tolerance button flags from the parameter 08 selection during construction.
        /// </summary>
        private bool isEnabledCH1S4 = true;
        private bool isEnabledCH1S3 = true;
        private bool isEnabledCH1S2 = true;
        private bool isEnabledCH1S1 = true;
        private bool isEnabledCH1ToleranceSetting = true;
        private bool isEnabledCH1Zeroset = true;
        private bool isEnabledCH1PresetExecution = true;
        private bool isEnabledCH1PresetValue = true;
        private bool isEnabledCH1PresetClear = true;
        private bool isEnabledCH1PresetSetting = true;
        /// <summary>
        /// White matches the enabled defaults above. GetBackgroundBrush replaces these with White
        /// or LightGray whenever the parameter 08 selection changes.
        /// </summary>
        private Brush _brushObjBackgroundColorCH1S1 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH1S2 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH1S3 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH1S4 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH1PresetValue = (Brush)new BrushConverter().ConvertFromString("White");

        /// <summary>
        /// Enable flags follow the tolerance code: S4 and S1 for "00" and "01", S3 and S2 only for
        /// "01".
        /// </summary>
        public bool IsEnabledCH1S4
        {
            get { return isEnabledCH1S4; }
            set { if (isEnabledCH1S4 != value) { isEnabledCH1S4 = value; OnPropertyChanged("IsEnabledCH1S4"); } }
        }

        public bool IsEnabledCH1S3
        {
            get { return isEnabledCH1S3; }
            set { if (isEnabledCH1S3 != value) { isEnabledCH1S3 = value; OnPropertyChanged("IsEnabledCH1S3"); } }
        }

        public bool IsEnabledCH1S2
        {
            get { return isEnabledCH1S2; }
            set { if (isEnabledCH1S2 != value) { isEnabledCH1S2 = value; OnPropertyChanged("IsEnabledCH1S2"); } }
        }

        public bool IsEnabledCH1S1
        {
            get { return isEnabledCH1S1; }
            set { if (isEnabledCH1S1 != value) { isEnabledCH1S1 = value; OnPropertyChanged("IsEnabledCH1S1"); } }
        }

        public bool IsEnabledCH1ToleranceSetting
        {
            get { return isEnabledCH1ToleranceSetting; }
            set { if (isEnabledCH1ToleranceSetting != value) { isEnabledCH1ToleranceSetting = value; OnPropertyChanged("IsEnabledCH1ToleranceSetting"); } }
        }

        public bool IsEnabledCH1Zeroset
        {
            get { return isEnabledCH1Zeroset; }
            set { if (isEnabledCH1Zeroset != value) { isEnabledCH1Zeroset = value; OnPropertyChanged("IsEnabledCH1Zeroset"); } }
        }

        public bool IsEnabledCH1PresetExecution
        {
            get { return isEnabledCH1PresetExecution; }
            set { if (isEnabledCH1PresetExecution != value) { isEnabledCH1PresetExecution = value; OnPropertyChanged("IsEnabledCH1PresetExecution"); } }
        }

        public bool IsEnabledCH1PresetValue
        {
            get { return isEnabledCH1PresetValue; }
            set { if (isEnabledCH1PresetValue != value) { isEnabledCH1PresetValue = value; OnPropertyChanged("IsEnabledCH1PresetValue"); } }
        }

        public bool IsEnabledCH1PresetClear
        {
            get { return isEnabledCH1PresetClear; }
            set { if (isEnabledCH1PresetClear != value) { isEnabledCH1PresetClear = value; OnPropertyChanged("IsEnabledCH1PresetClear"); } }
        }

        public bool IsEnabledCH1PresetSetting
        {
            get { return isEnabledCH1PresetSetting; }
            set { if (isEnabledCH1PresetSetting != value) { isEnabledCH1PresetSetting = value; OnPropertyChanged("IsEnabledCH1PresetSetting"); } }
        }

        /// <summary>
        /// The setter compares brush references. GetBackgroundBrush creates a new brush on each
        /// call, so every recalculation raises a notification even when the colour stays the same.
        /// </summary>
        public Brush BrushObjBackgroundColorCH1S1
        {
            get { return _brushObjBackgroundColorCH1S1; }
            set { if (_brushObjBackgroundColorCH1S1 != value) { _brushObjBackgroundColorCH1S1 = value; OnPropertyChanged("BrushObjBackgroundColorCH1S1"); } }
        }

        public Brush BrushObjBackgroundColorCH1S2
        {
            get { return _brushObjBackgroundColorCH1S2; }
            set { if (_brushObjBackgroundColorCH1S2 != value) { _brushObjBackgroundColorCH1S2 = value; OnPropertyChanged("BrushObjBackgroundColorCH1S2"); } }
        }

        public Brush BrushObjBackgroundColorCH1S3
        {
            get { return _brushObjBackgroundColorCH1S3; }
            set { if (_brushObjBackgroundColorCH1S3 != value) { _brushObjBackgroundColorCH1S3 = value; OnPropertyChanged("BrushObjBackgroundColorCH1S3"); } }
        }

        public Brush BrushObjBackgroundColorCH1S4
        {
            get { return _brushObjBackgroundColorCH1S4; }
            set { if (_brushObjBackgroundColorCH1S4 != value) { _brushObjBackgroundColorCH1S4 = value; OnPropertyChanged("BrushObjBackgroundColorCH1S4"); } }
        }

        public Brush BrushObjBackgroundColorCH1PresetValue
        {
            get { return _brushObjBackgroundColorCH1PresetValue; }
            set { if (_brushObjBackgroundColorCH1PresetValue != value) { _brushObjBackgroundColorCH1PresetValue = value; OnPropertyChanged("BrushObjBackgroundColorCH1PresetValue"); } }
        }
        #endregion

        #region Peak

        /// <summary>
        /// Peak commands for CH1, created in InitCommandCH from the same handlers as CH2's peak
        /// commands.
        /// </summary>
        public ICommand CH1PeakApplyCommand { get; set; }
        public ICommand CH1PeakClearCommand { get; set; }


        /// <summary>
        /// Assigned once through its field by GetCH1_PeakModes. The setter notifies only when a
        /// different collection object is assigned.
        /// </summary>
        public ObservableCollection<CboKeyValue> CmbCH1_peakMode
        {
            get
            {
                return this._cmbCH1_peakMode;
            }
            set
            {

                if (this._cmbCH1_peakMode != value)
                {
                    this._cmbCH1_peakMode = value;
                    this.OnPropertyChanged("CmbCH1_peakMode");
                }
            }
        }


        /// <summary>
        /// Compares selections by Key, not by reference. A new object with the same key is ignored,
        /// e.g. current "01" and incoming "01". Once a selection exists it can't be set back to
        /// null, but while it is null any value is accepted, including null.
        /// </summary>
        public CboKeyValue CmbCH1_PeakMode_selected
        {
            get
            {
                return this._cmbCH1_PeakMode_selected;
            }
            set
            {
                // Both sides non-null: only a different key replaces the selection and notifies.
                if (this._cmbCH1_PeakMode_selected != null && value != null)
                {
                    if (this._cmbCH1_PeakMode_selected.Key != value.Key)
                    {
                        this._cmbCH1_PeakMode_selected = value;
                        this.OnPropertyChanged("CmbCH1_PeakMode_selected");
                    }
                }
                else if (this._cmbCH1_PeakMode_selected == null)
                {
                    // Reached only while nothing is selected yet. A null value when something is
                    // already selected falls through both branches and is dropped.
                    this._cmbCH1_PeakMode_selected = value;
                    this.OnPropertyChanged("CmbCH1_PeakMode_selected");
                }
            }
        }

        #endregion

        #endregion

        #region CH2

        #region Top area

        /// <summary>
        /// CH2 counterparts of the CH1 commands. Each wraps the same handler as its CH1 twin,
        /// except Apply and template save, which have per-channel methods.
        /// </summary>
        public ICommand CH2ApplyCommand { get; set; }
        public ICommand SaveCH2TemplateCommand { get; set; }
        public ICommand CH2ToleranceSettingCommand { get; set; }
        public ICommand CH2DisplayIdCommand { get; set; }
        public ICommand CH2ZeroSetCommand { get; set; }
        public ICommand CH2PresetExecutionCommand { get; set; }
        public ICommand CH2PresetZeroCommand { get; set; }
        public ICommand CH2PresetClearCommand { get; set; }
        public ICommand CH2PresetSettingCommand { get; set; }
        #endregion

        #region Middle Area
        /// <summary>
        /// Start enabled like CH1's flags and follow the same tolerance code, set together with
        /// them in HandleEnableByToleranceJudSettingForCH.
        /// </summary>
        private bool isEnabledCH2S4 = true;
        private bool isEnabledCH2S3 = true;
        private bool isEnabledCH2S2 = true;
        private bool isEnabledCH2S1 = true;
        private bool isEnabledCH2ToleranceSetting = true;
        private bool isEnabledCH2Zeroset = true;
        private bool isEnabledCH2PresetExecution = true;
        private bool isEnabledCH2PresetValue = true;
        private bool isEnabledCH2PresetClear = true;
        private bool isEnabledCH2PresetSetting = true;
        /// <summary>
        /// White start values for the CH2 boxes, later swapped by GetBackgroundBrush together with
        /// CH1's.
        /// </summary>
        private Brush _brushObjBackgroundColorCH2S1 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH2S2 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH2S3 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH2S4 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH2PresetValue = (Brush)new BrushConverter().ConvertFromString("White");

        public bool IsEnabledCH2S4
        {
            get { return isEnabledCH2S4; }
            set { if (isEnabledCH2S4 != value) { isEnabledCH2S4 = value; OnPropertyChanged("IsEnabledCH2S4"); } }
        }

        public bool IsEnabledCH2S3
        {
            get { return isEnabledCH2S3; }
            set { if (isEnabledCH2S3 != value) { isEnabledCH2S3 = value; OnPropertyChanged("IsEnabledCH2S3"); } }
        }

        public bool IsEnabledCH2S2
        {
            get { return isEnabledCH2S2; }
            set { if (isEnabledCH2S2 != value) { isEnabledCH2S2 = value; OnPropertyChanged("IsEnabledCH2S2"); } }
        }

        public bool IsEnabledCH2S1
        {
            get { return isEnabledCH2S1; }
            set { if (isEnabledCH2S1 != value) { isEnabledCH2S1 = value; OnPropertyChanged("IsEnabledCH2S1"); } }
        }

        public bool IsEnabledCH2ToleranceSetting
        {
            get { return isEnabledCH2ToleranceSetting; }
            set { if (isEnabledCH2ToleranceSetting != value) { isEnabledCH2ToleranceSetting = value; OnPropertyChanged("IsEnabledCH2ToleranceSetting"); } }
        }

        public bool IsEnabledCH2Zeroset
        {
            get { return isEnabledCH2Zeroset; }
            set { if (isEnabledCH2Zeroset != value) { isEnabledCH2Zeroset = value; OnPropertyChanged("IsEnabledCH2Zeroset"); } }
        }

        public bool IsEnabledCH2PresetExecution
        {
            get { return isEnabledCH2PresetExecution; }
            set { if (isEnabledCH2PresetExecution != value) { isEnabledCH2PresetExecution = value; OnPropertyChanged("IsEnabledCH2PresetExecution"); } }
        }

        public bool IsEnabledCH2PresetValue
        {
            get { return isEnabledCH2PresetValue; }
            set { if (isEnabledCH2PresetValue != value) { isEnabledCH2PresetValue = value; OnPropertyChanged("IsEnabledCH2PresetValue"); } }
        }

        public bool IsEnabledCH2PresetClear
        {
            get { return isEnabledCH2PresetClear; }
            set { if (isEnabledCH2PresetClear != value) { isEnabledCH2PresetClear = value; OnPropertyChanged("IsEnabledCH2PresetClear"); } }
        }

        public bool IsEnabledCH2PresetSetting
        {
            get { return isEnabledCH2PresetSetting; }
            set { if (isEnabledCH2PresetSetting != value) { isEnabledCH2PresetSetting = value; OnPropertyChanged("IsEnabledCH2PresetSetting"); } }
        }

        public Brush BrushObjBackgroundColorCH2S1
        {
            get { return _brushObjBackgroundColorCH2S1; }
            set { if (_brushObjBackgroundColorCH2S1 != value) { _brushObjBackgroundColorCH2S1 = value; OnPropertyChanged("BrushObjBackgroundColorCH2S1"); } }
        }

        public Brush BrushObjBackgroundColorCH2S2
        {
            get { return _brushObjBackgroundColorCH2S2; }
            set { if (_brushObjBackgroundColorCH2S2 != value) { _brushObjBackgroundColorCH2S2 = value; OnPropertyChanged("BrushObjBackgroundColorCH2S2"); } }
        }

        public Brush BrushObjBackgroundColorCH2S3
        {
            get { return _brushObjBackgroundColorCH2S3; }
            set { if (_brushObjBackgroundColorCH2S3 != value) { _brushObjBackgroundColorCH2S3 = value; OnPropertyChanged("BrushObjBackgroundColorCH2S3"); } }
        }

        public Brush BrushObjBackgroundColorCH2S4
        {
            get { return _brushObjBackgroundColorCH2S4; }
            set { if (_brushObjBackgroundColorCH2S4 != value) { _brushObjBackgroundColorCH2S4 = value; OnPropertyChanged("BrushObjBackgroundColorCH2S4"); } }
        }

        public Brush BrushObjBackgroundColorCH2PresetValue
        {
            get { return _brushObjBackgroundColorCH2PresetValue; }
            set { if (_brushObjBackgroundColorCH2PresetValue != value) { _brushObjBackgroundColorCH2PresetValue = value; OnPropertyChanged("BrushObjBackgroundColorCH2PresetValue"); } }
        }
        #endregion

        #region Peak

        public ICommand CH2PeakApplyCommand { get; set; }
        public ICommand CH2PeakClearCommand { get; set; }


        /// <summary>
        /// Filled through its field by GetCH2_PeakModes, a separate list from CH1's, with the same
        /// position-based keys "00" upward.
        /// </summary>
        public ObservableCollection<CboKeyValue> CmbCH2_peakMode
        {
            get
            {
                return this._cmbCH2_peakMode;
            }
            set
            {
                if (this._cmbCH2_peakMode != value)
                {
                    this._cmbCH2_peakMode = value;
                    this.OnPropertyChanged("CmbCH2_peakMode");
                }
            }
        }


        /// <summary>
        /// Same key-based rule as CH1: a same-key object is ignored, and a null can't replace an
        /// existing selection.
        /// </summary>
        public CboKeyValue CmbCH2_PeakMode_selected
        {
            get
            {
                return this._cmbCH2_PeakMode_selected;
            }
            set
            {
                if (this._cmbCH2_PeakMode_selected != null && value != null)
                {
                    if (this._cmbCH2_PeakMode_selected.Key != value.Key)
                    {
                        this._cmbCH2_PeakMode_selected = value;
                        this.OnPropertyChanged("CmbCH2_PeakMode_selected");
                    }
                }
                else if (this._cmbCH2_PeakMode_selected == null)
                {
                    this._cmbCH2_PeakMode_selected = value;
                    this.OnPropertyChanged("CmbCH2_PeakMode_selected");
                }
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// The unit every command and lookup goes to. The ModuleIFSelected setter replaces it.
        /// NewCommandInfo reads its ISerialNo, so any send while it is null throws inside the
        /// handler's catch.
        /// </summary>
        private ModuleIF ModuleIFCurrent { get; set; }
        /// <summary>
        /// Inserted after "0" and before the channel digit in every command string, e.g. "02" and
        /// channel "2" give "PZS,0022". EJCounterSelectedSetting and Apply's renaming path replace
        /// it.
        /// </summary>
        private string EJCounterSelectedId { get; set; }
        /// <summary>
        /// Updated by Apply after each write to the ID then in use, which differs from the start
        /// value after a rename.
        /// </summary>
        private string EJCounterSelectedIdLastApply { get; set; }
        private string _ejSelectedId { get; set; }
        private string _iFSeriNoSelectedId { get; set; }
        /// <summary>
        /// Unlike most properties here, both visibility setters notify on every assignment, even
        /// when the value does not change.
        /// </summary>
        public bool IsVisibleCmbResolutionIN
        {
            get
            {
                return _isVisibleCmbResolutionIN;
            }
            set
            {
                _isVisibleCmbResolutionIN = value;
                OnPropertyChanged("IsVisibleCmbResolutionIN");
            }
        }
        public bool IsVisibleCmbResolutionMM
        {
            get
            {
                return _isVisibleCmbResolutionMM;
            }
            set
            {
                _isVisibleCmbResolutionMM = value;
                OnPropertyChanged("IsVisibleCmbResolutionMM");
            }
        }
        public bool _isVisibleCmbResolutionIN = true;
        public bool _isVisibleCmbResolutionMM = true;
        private bool isEnabledUnit = true;
        public bool _iFSettingIsVisible = true;
        /// <summary>
        /// Dialog-local template lists, first copied in the constructor, then replaced wholesale
        /// after a template save reloads the static list.
        /// </summary>
        private ObservableCollection<XmlEJCounter> _xmlEJCountersTemplate;
        private ObservableCollection<XmlCH> _xmlCHesTemplate;
        private ObservableCollection<XmlCHArithmetic> _xmlCHArithmeticsTemplate;
        /// <summary>
        /// Selected templates. Their setters copy a template into the form, so assigning one also
        /// changes the counter or channel tab.
        /// </summary>
        private XmlEJCounter _xmlEJCounterSelectedTemplate;
        private XmlCH _xmlCH1_SelectedTemplate;
        private XmlCH _xmlCH2_SelectedTemplate;
        private XmlCHArithmetic _xmlCHArithmeticSelectedTemplate;

        public bool _isVisibleBtnUseSetting = true;
        public bool _isVisibleBtnOriginInit = true;

        public bool IsEnabledUnit
        {
            get { return isEnabledUnit; }
            set { if (isEnabledUnit != value) { isEnabledUnit = value; OnPropertyChanged("IsEnabledUnit"); } }
        }

        public bool IFSettingIsVisible
        {
            get { return _iFSettingIsVisible; }
            set { if (_iFSettingIsVisible != value) { _iFSettingIsVisible = value; OnPropertyChanged("IFSettingIsVisible"); } }
        }

        public bool IsVisibleBtnUseSetting
        {
            get { return _isVisibleBtnUseSetting; }
            set { if (_isVisibleBtnUseSetting != value) { _isVisibleBtnUseSetting = value; OnPropertyChanged("IsVisibleBtnUseSetting"); } }
        }

        public bool IsVisibleBtnOriginInit
        {
            get { return _isVisibleBtnOriginInit; }
            set { if (_isVisibleBtnOriginInit != value) { _isVisibleBtnOriginInit = value; OnPropertyChanged("IsVisibleBtnOriginInit"); } }
        }

        /// <summary>
        /// The template save replaces this collection with one built from the reloaded static list,
        /// which notifies the view of the new list.
        /// </summary>
        public ObservableCollection<XmlEJCounter> XmlEJCountersTemplate
        {
            get { return _xmlEJCountersTemplate; }
            set { if (_xmlEJCountersTemplate != value) { _xmlEJCountersTemplate = value; OnPropertyChanged("XmlEJCountersTemplate"); } }
        }

        /// <summary>
        /// Channel templates, shared by the CH1 and CH2 template lists.
        /// </summary>
        public ObservableCollection<XmlCH> XmlCHesTemplate
        {
            get { return _xmlCHesTemplate; }
            set { if (_xmlCHesTemplate != value) { _xmlCHesTemplate = value; OnPropertyChanged("XmlCHesTemplate"); } }
        }

        /// <summary>
        /// Choosing a counter template copies its name and parameters into the counter tab.
        /// </summary>
        public XmlEJCounter XmlEJCounterSelectedTemplate
        {
            get { return _xmlEJCounterSelectedTemplate; }
            set
            {
                if (_xmlEJCounterSelectedTemplate != value)
                {
                    _xmlEJCounterSelectedTemplate = value;
                    OnPropertyChanged("XmlEJCounterSelectedTemplate");
                    // Runs only when the selected reference changes, so picking the entry already
                    // selected does not refill the form.
                    RefreshEjcounterAfterSelectTheTemplate();
                }
            }
        }

        /// <summary>
        /// Choosing a channel template copies it into the CH1 tab.
        /// </summary>
        public XmlCH XmlCH1_SelectedTemplate
        {
            get { return _xmlCH1_SelectedTemplate; }
            set
            {
                if (_xmlCH1_SelectedTemplate != value)
                {
                    _xmlCH1_SelectedTemplate = value;
                    OnPropertyChanged("XmlCH1_SelectedTemplate");
                    RefreshChAfterSelectTheTemplate("1");
                }
            }
        }

        public XmlCH XmlCH2_SelectedTemplate
        {
            get { return _xmlCH2_SelectedTemplate; }
            set
            {
                if (_xmlCH2_SelectedTemplate != value)
                {
                    _xmlCH2_SelectedTemplate = value;
                    OnPropertyChanged("XmlCH2_SelectedTemplate");
                    RefreshChAfterSelectTheTemplate("2");
                }
            }
        }

        /// <summary>
        /// Name under which the counter tab is saved as a counter template.
        /// </summary>
        public string EjcounterName
        {
            // Trimmed and written back by SaveEjcounterTemplate. Also replaced by the template
            // name when a counter template is picked.
            get { return _ejcounterName; }
            set { if (_ejcounterName != value) { _ejcounterName = value; OnPropertyChanged("EjcounterName"); } }
        }
        #endregion

        #region Init commands

        /// <summary>
        /// Every command is always executable (p =&gt; true). The ones typed on Window pass a
        /// window to handlers that close it or ignore it, and the string-typed ones pass their
        /// parameter through.
        /// </summary>
        [Obsolete]
        private void InitCommandEjcounter()
        {
            SaveEjcounterTemplateCommand = new RelayCommand<Window>(p => true, SaveEjcounterTemplate);
            ParamInitCommand = new RelayCommand<string>(p => true, ParamInitForEjcounter);
            OriginInitCommand = new RelayCommand<string>(p => true, OriginInitOfEjcounter);
            GetDeviceSettingCommand = new RelayCommand<string>(p => true, GetDevice);
            ApplyCommand = new RelayCommand<Window>(p => true, Apply);
            GetIFFileSettingCommand = new RelayCommand<string>(p => true, GetIFDeviceFromXmlFileByIfIdEjcId);
            CloseCommand = new RelayCommand<Window>(p => true, CloseWindow);
        }

        /// <summary>
        /// Close button handler. When the opening WDA was sent, it sends the closing WDA, closes
        /// and disposes, then resumes the unit and chart timer in finally.
        /// </summary>
        private void CloseWindow(Window window)
        {
            // The closing command runs only once, after a successful opening signal. Clearing the
            // flag first stops a second close from sending the command again; without it the
            // window just closes, and its Closing handler resumes polling.
            if (!isLedOn)
            {
                window.Close();
            }
            else
            {
                try
                {
                    // Cleared before the send, so HandleWindowClosing, which the window's Close
                    // triggers, sees false and does not send WDA again.
                    isLedOn = false;
                    string command = "WDA,0{0}1";
                    // Same command text as at opening, e.g. "WDA,0021" for counter "02", addressed
                    // to the counter selected now.
                    command = string.Format(command, EJCounterSelectedId);

                    SendCommandToWriteDevice(command);
                    window.Close();
                    // Dispose runs only if the send and Close did not throw. The finally block
                    // below still resumes the unit either way.
                    Dispose();
                }
                catch (Exception ex)
                {
                    _logger.Error($"Error {ex.Message}");
                }
                finally
                {
                    // ModuleIFCurrent may have changed since opening through ModuleIFSelected, so
                    // the unit resumed is the one selected now.
                    if (ModuleIFCurrent != null)
                    {
                        lock (ModuleIFCurrent.waitHandle)
                        {
                            // Set reopens the wait handle that the constructor or the
                            // ModuleIFSelected setter reset, and the chart timer restarts in the
                            // same lock.
                            ModuleIFCurrent.waitHandle.Set();
                            View.SubWindows.Chart.dt.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CH1 and CH2 commands are built from the same string handlers, which find the channel
        /// from their parameter through GetChId. Apply and template saving have separate CH1 and
        /// CH2 methods that pass the channel on.
        /// </summary>
        [Obsolete]
        private void InitCommandCH()
        {
            SaveCH1TemplateCommand = new RelayCommand<Window>(p => true, SaveCH1_Template);
            CH1ToleranceSettingCommand = new RelayCommand<string>(p => true, CHToleranceSettingApply);
            CH1DisplayIdCommand = new RelayCommand<string>(p => true, CHDisplayId);
            CH1ZeroSetCommand = new RelayCommand<string>(p => true, CHZeroSet);
            CH1PresetExecutionCommand = new RelayCommand<string>(p => true, CHPresetExecution);
            CH1PresetZeroCommand = new RelayCommand<string>(p => true, CHPresetZero);
            CH1PresetClearCommand = new RelayCommand<string>(p => true, CHPresetClear);
            CH1PresetSettingCommand = new RelayCommand<string>(p => true, CHPresetSettingApply);
            CH1PeakApplyCommand = new RelayCommand<string>(p => true, CHPeakSettingApply);
            CH1PeakClearCommand = new RelayCommand<string>(p => true, CHPeakClear);
            CH1ApplyCommand = new RelayCommand<Window>(p => true, CH1Apply);

            SaveCH2TemplateCommand = new RelayCommand<Window>(p => true, SaveCH2_Template);
            CH2ToleranceSettingCommand = new RelayCommand<string>(p => true, CHToleranceSettingApply);
            CH2DisplayIdCommand = new RelayCommand<string>(p => true, CHDisplayId);
            CH2ZeroSetCommand = new RelayCommand<string>(p => true, CHZeroSet);
            CH2PresetExecutionCommand = new RelayCommand<string>(p => true, CHPresetExecution);
            CH2PresetZeroCommand = new RelayCommand<string>(p => true, CHPresetZero);
            CH2PresetClearCommand = new RelayCommand<string>(p => true, CHPresetClear);
            CH2PresetSettingCommand = new RelayCommand<string>(p => true, CHPresetSettingApply);
            CH2PeakApplyCommand = new RelayCommand<string>(p => true, CHPeakSettingApply);
            CH2PeakClearCommand = new RelayCommand<string>(p => true, CHPeakClear);
            CH2ApplyCommand = new RelayCommand<Window>(p => true, CH2Apply);
        }

        #endregion

        #region Param cbo

        #region Params ui cbo

        /// <summary>
        /// Combobox lists, one per device parameter number as the field names show. The GetParam_
        /// methods fill them through out parameters, which write the fields directly and raise no
        /// change notification.
        /// </summary>
        private ObservableCollection<CboKeyValue> _cmb_param_01_key_protect;
        private ObservableCollection<CboKeyValue> _cmb_param_03_display_mode;
        private ObservableCollection<CboKeyValue> _cmb_param_04_resolution_A_parameters_MM;
        private ObservableCollection<CboKeyValue> _cmb_param_04_resolution_B_parameters_MM;
        private ObservableCollection<CboKeyValue> _cmb_param_04_resolution_A_parameters_IN;
        private ObservableCollection<CboKeyValue> _cmb_param_04_resolution_B_parameters_IN;
        private ObservableCollection<CboKeyValue> _cmb_param_05_detect_function;
        private ObservableCollection<CboKeyValue> _cmb_param_06_count_direction_A_parameters;
        private ObservableCollection<CboKeyValue> _cmb_param_06_count_direction_B_parameters;
        private ObservableCollection<CboKeyValue> _cmb_param_07_origin_direction_A_parameters;
        private ObservableCollection<CboKeyValue> _cmb_param_07_origin_direction_B_parameters;
        private ObservableCollection<CboKeyValue> _cmb_param_08_tolerance_jud_setting;
        private ObservableCollection<CboKeyValue> _cmb_param_10_err_all_go;
        private ObservableCollection<CboKeyValue> _cmb_param_09_display_at_start;
        private ObservableCollection<CboKeyValue> _cmb_param_11_CH_coupling_selection;
        private ObservableCollection<CboKeyValue> _cmb_param_12_origin_redetection;
        private ObservableCollection<CboKeyValue> _cmb_param_13_preset_IO;
        private ObservableCollection<CboKeyValue> _cmb_param_14_ch_affected_clear;
        private ObservableCollection<CboKeyValue> _cmb_param_15_peak_value_preset;
        private ObservableCollection<CboKeyValue> _cmb_param_16_smooting;
        private ObservableCollection<CboKeyValue> _cmb_param_17_speed_sample;
        private ObservableCollection<CboKeyValue> _cmb_param_18_hide_lowest_order;
        private ObservableCollection<CboKeyValue> _cmb_param_19_arbitary_id;
        private ObservableCollection<CboKeyValue> _cmb_param_20_power_save;
        private ObservableCollection<CboKeyValue> _cmb_param_22_unit;
        /// <summary>
        /// Current selections. GetComboboxSelectedDefault writes the first entries here without
        /// notifying, and FillParamSelections later sets them through the property setters.
        /// </summary>
        private CboKeyValue _cmb_param_01_key_protect_selected;
        private CboKeyValue _cmb_param_03_display_mode_selected;
        private CboKeyValue _cmb_param_04_resolution_A_parameters_selected_MM;
        private CboKeyValue _cmb_param_04_resolution_B_parameters_selected_MM;
        private CboKeyValue _cmb_param_04_resolution_A_parameters_selected_IN;
        private CboKeyValue _cmb_param_04_resolution_B_parameters_selected_IN;
        private CboKeyValue _cmb_param_05_detect_function_selected;
        private CboKeyValue _cmb_param_06_count_direction_A_parameters_selected;
        private CboKeyValue _cmb_param_06_count_direction_B_parameters_selected;
        private CboKeyValue _cmb_param_07_origin_direction_A_parameters_selected;
        private CboKeyValue _cmb_param_07_origin_direction_B_parameters_selected;
        private CboKeyValue _cmb_param_08_tolerance_jud_setting_selected;
        private CboKeyValue _cmb_param_10_err_all_go_selected;
        private CboKeyValue _cmb_param_09_display_at_start_selected;
        private CboKeyValue _cmb_param_11_CH_coupling_selection_selected;
        private CboKeyValue _cmb_param_12_origin_redetection_selected;
        private CboKeyValue _cmb_param_13_preset_IO_selected;
        private CboKeyValue _cmb_param_14_ch_affected_clear_selected;
        private CboKeyValue _cmb_param_15_peak_value_preset_selected;
        private CboKeyValue _cmb_param_16_smooting_selected;
        private CboKeyValue _cmb_param_17_speed_sample_selected;
        private CboKeyValue _cmb_param_18_hide_lowest_order_selected;
        private CboKeyValue _cmb_param_19_arbitary_id_selected;
        private CboKeyValue _cmb_param_20_power_save_selected;
        private CboKeyValue _cmb_param_22_unit_selected;

        #endregion

        #region Params properties

        public ObservableCollection<CboKeyValue> Cmb_param_01_key_protect
        {
            get { return _cmb_param_01_key_protect; }
            set { if (_cmb_param_01_key_protect != value) { _cmb_param_01_key_protect = value; OnPropertyChanged("Cmb_param_01_key_protect"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_03_display_mode
        {
            get { return _cmb_param_03_display_mode; }
            set { if (_cmb_param_03_display_mode != value) { _cmb_param_03_display_mode = value; OnPropertyChanged("Cmb_param_03_display_mode"); } }
        }

        /// <summary>
        /// Only the pair for the selected unit is visible. Both pairs keep their own selection, and
        /// Apply and GetEjcounterParameterOnForm read only the pair that matches the unit.
        /// </summary>
        public ObservableCollection<CboKeyValue> Cmb_param_04_resolution_A_parameters_MM
        {
            get { return _cmb_param_04_resolution_A_parameters_MM; }
            set { if (_cmb_param_04_resolution_A_parameters_MM != value) { _cmb_param_04_resolution_A_parameters_MM = value; OnPropertyChanged("Cmb_param_04_resolution_A_parameters_MM"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_04_resolution_B_parameters_MM
        {
            get { return _cmb_param_04_resolution_B_parameters_MM; }
            set { if (_cmb_param_04_resolution_B_parameters_MM != value) { _cmb_param_04_resolution_B_parameters_MM = value; OnPropertyChanged("Cmb_param_04_resolution_B_parameters_MM"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_04_resolution_A_parameters_IN
        {
            get { return _cmb_param_04_resolution_A_parameters_IN; }
            set { if (_cmb_param_04_resolution_A_parameters_IN != value) { _cmb_param_04_resolution_A_parameters_IN = value; OnPropertyChanged("Cmb_param_04_resolution_A_parameters_IN"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_04_resolution_B_parameters_IN
        {
            get { return _cmb_param_04_resolution_B_parameters_IN; }
            set { if (_cmb_param_04_resolution_B_parameters_IN != value) { _cmb_param_04_resolution_B_parameters_IN = value; OnPropertyChanged("Cmb_param_04_resolution_B_parameters_IN"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_05_detect_function
        {
            get { return _cmb_param_05_detect_function; }
            set { if (_cmb_param_05_detect_function != value) { _cmb_param_05_detect_function = value; OnPropertyChanged("Cmb_param_05_detect_function"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_06_count_direction_A_parameters
        {
            get { return _cmb_param_06_count_direction_A_parameters; }
            set { if (_cmb_param_06_count_direction_A_parameters != value) { _cmb_param_06_count_direction_A_parameters = value; OnPropertyChanged("Cmb_param_06_count_direction_A_parameters"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_06_count_direction_B_parameters
        {
            get { return _cmb_param_06_count_direction_B_parameters; }
            set { if (_cmb_param_06_count_direction_B_parameters != value) { _cmb_param_06_count_direction_B_parameters = value; OnPropertyChanged("Cmb_param_06_count_direction_B_parameters"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_07_origin_direction_A_parameters
        {
            get { return _cmb_param_07_origin_direction_A_parameters; }
            set { if (_cmb_param_07_origin_direction_A_parameters != value) { _cmb_param_07_origin_direction_A_parameters = value; OnPropertyChanged("Cmb_param_07_origin_direction_A_parameters"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_07_origin_direction_B_parameters
        {
            get { return _cmb_param_07_origin_direction_B_parameters; }
            set { if (_cmb_param_07_origin_direction_B_parameters != value) { _cmb_param_07_origin_direction_B_parameters = value; OnPropertyChanged("Cmb_param_07_origin_direction_B_parameters"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_08_tolerance_jud_setting
        {
            get { return _cmb_param_08_tolerance_jud_setting; }
            set { if (_cmb_param_08_tolerance_jud_setting != value) { _cmb_param_08_tolerance_jud_setting = value; OnPropertyChanged("Cmb_param_08_tolerance_jud_setting"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_10_err_all_go
        {
            get { return _cmb_param_10_err_all_go; }
            set { if (_cmb_param_10_err_all_go != value) { _cmb_param_10_err_all_go = value; OnPropertyChanged("Cmb_param_10_err_all_go"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_09_display_at_start
        {
            get { return _cmb_param_09_display_at_start; }
            set { if (_cmb_param_09_display_at_start != value) { _cmb_param_09_display_at_start = value; OnPropertyChanged("Cmb_param_09_display_at_start"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_11_CH_coupling_selection
        {
            get { return _cmb_param_11_CH_coupling_selection; }
            set { if (_cmb_param_11_CH_coupling_selection != value) { _cmb_param_11_CH_coupling_selection = value; OnPropertyChanged("Cmb_param_11_CH_coupling_selection"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_12_origin_redetection
        {
            get { return _cmb_param_12_origin_redetection; }
            set { if (_cmb_param_12_origin_redetection != value) { _cmb_param_12_origin_redetection = value; OnPropertyChanged("Cmb_param_12_origin_redetection"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_13_preset_IO
        {
            get { return _cmb_param_13_preset_IO; }
            set { if (_cmb_param_13_preset_IO != value) { _cmb_param_13_preset_IO = value; OnPropertyChanged("Cmb_param_13_preset_IO"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_14_ch_affected_clear
        {
            get { return _cmb_param_14_ch_affected_clear; }
            set { if (_cmb_param_14_ch_affected_clear != value) { _cmb_param_14_ch_affected_clear = value; OnPropertyChanged("Cmb_param_14_ch_affected_clear"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_15_peak_value_preset
        {
            get { return _cmb_param_15_peak_value_preset; }
            set { if (_cmb_param_15_peak_value_preset != value) { _cmb_param_15_peak_value_preset = value; OnPropertyChanged("Cmb_param_15_peak_value_preset"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_16_smooting
        {
            get { return _cmb_param_16_smooting; }
            set { if (_cmb_param_16_smooting != value) { _cmb_param_16_smooting = value; OnPropertyChanged("Cmb_param_16_smooting"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_17_speed_sample
        {
            get { return _cmb_param_17_speed_sample; }
            set { if (_cmb_param_17_speed_sample != value) { _cmb_param_17_speed_sample = value; OnPropertyChanged("Cmb_param_17_speed_sample"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_18_hide_lowest_order
        {
            get { return _cmb_param_18_hide_lowest_order; }
            set { if (_cmb_param_18_hide_lowest_order != value) { _cmb_param_18_hide_lowest_order = value; OnPropertyChanged("Cmb_param_18_hide_lowest_order"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_19_arbitary_id
        {
            get { return _cmb_param_19_arbitary_id; }
            set { if (_cmb_param_19_arbitary_id != value) { _cmb_param_19_arbitary_id = value; OnPropertyChanged("Cmb_param_19_arbitary_id"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_20_power_save
        {
            get { return _cmb_param_20_power_save; }
            set { if (_cmb_param_20_power_save != value) { _cmb_param_20_power_save = value; OnPropertyChanged("Cmb_param_20_power_save"); } }
        }

        public ObservableCollection<CboKeyValue> Cmb_param_22_unit
        {
            get { return _cmb_param_22_unit; }
            set { if (_cmb_param_22_unit != value) { _cmb_param_22_unit = value; OnPropertyChanged("Cmb_param_22_unit"); } }
        }

        /// <summary>
        /// Key protect is written by Apply as PPM 01, but GetEjcounterParameterOnForm leaves
        /// Param_01 unset in counter templates.
        /// </summary>
        public CboKeyValue Cmb_param_01_key_protect_selected
        {
            get { return _cmb_param_01_key_protect_selected; }
            set { if (_cmb_param_01_key_protect_selected != value) { _cmb_param_01_key_protect_selected = value; OnPropertyChanged("Cmb_param_01_key_protect_selected"); } }
        }

        public CboKeyValue Cmb_param_03_display_mode_selected
        {
            get { return _cmb_param_03_display_mode_selected; }
            set { if (_cmb_param_03_display_mode_selected != value) { _cmb_param_03_display_mode_selected = value; OnPropertyChanged("Cmb_param_03_display_mode_selected"); } }
        }

        public CboKeyValue Cmb_param_04_resolution_A_parameters_selected_MM
        {
            get { return _cmb_param_04_resolution_A_parameters_selected_MM; }
            set { if (_cmb_param_04_resolution_A_parameters_selected_MM != value) { _cmb_param_04_resolution_A_parameters_selected_MM = value; OnPropertyChanged("Cmb_param_04_resolution_A_parameters_selected_MM"); } }
        }

        public CboKeyValue Cmb_param_04_resolution_B_parameters_selected_MM
        {
            get { return _cmb_param_04_resolution_B_parameters_selected_MM; }
            set { if (_cmb_param_04_resolution_B_parameters_selected_MM != value) { _cmb_param_04_resolution_B_parameters_selected_MM = value; OnPropertyChanged("Cmb_param_04_resolution_B_parameters_selected_MM"); } }
        }

        public CboKeyValue Cmb_param_04_resolution_A_parameters_selected_IN
        {
            get { return _cmb_param_04_resolution_A_parameters_selected_IN; }
            set { if (_cmb_param_04_resolution_A_parameters_selected_IN != value) { _cmb_param_04_resolution_A_parameters_selected_IN = value; OnPropertyChanged("Cmb_param_04_resolution_A_parameters_selected_IN"); } }
        }

        public CboKeyValue Cmb_param_04_resolution_B_parameters_selected_IN
        {
            get { return _cmb_param_04_resolution_B_parameters_selected_IN; }
            set { if (_cmb_param_04_resolution_B_parameters_selected_IN != value) { _cmb_param_04_resolution_B_parameters_selected_IN = value; OnPropertyChanged("Cmb_param_04_resolution_B_parameters_selected_IN"); } }
        }

        public CboKeyValue Cmb_param_05_detect_function_selected
        {
            get { return _cmb_param_05_detect_function_selected; }
            set { if (_cmb_param_05_detect_function_selected != value) { _cmb_param_05_detect_function_selected = value; OnPropertyChanged("Cmb_param_05_detect_function_selected"); } }
        }

        public CboKeyValue Cmb_param_06_count_direction_A_parameters_selected
        {
            get { return _cmb_param_06_count_direction_A_parameters_selected; }
            set { if (_cmb_param_06_count_direction_A_parameters_selected != value) { _cmb_param_06_count_direction_A_parameters_selected = value; OnPropertyChanged("Cmb_param_06_count_direction_A_parameters_selected"); } }
        }

        public CboKeyValue Cmb_param_06_count_direction_B_parameters_selected
        {
            get { return _cmb_param_06_count_direction_B_parameters_selected; }
            set { if (_cmb_param_06_count_direction_B_parameters_selected != value) { _cmb_param_06_count_direction_B_parameters_selected = value; OnPropertyChanged("Cmb_param_06_count_direction_B_parameters_selected"); } }
        }

        public CboKeyValue Cmb_param_07_origin_direction_A_parameters_selected
        {
            get { return _cmb_param_07_origin_direction_A_parameters_selected; }
            set { if (_cmb_param_07_origin_direction_A_parameters_selected != value) { _cmb_param_07_origin_direction_A_parameters_selected = value; OnPropertyChanged("Cmb_param_07_origin_direction_A_parameters_selected"); } }
        }

        public CboKeyValue Cmb_param_07_origin_direction_B_parameters_selected
        {
            get { return _cmb_param_07_origin_direction_B_parameters_selected; }
            set { if (_cmb_param_07_origin_direction_B_parameters_selected != value) { _cmb_param_07_origin_direction_B_parameters_selected = value; OnPropertyChanged("Cmb_param_07_origin_direction_B_parameters_selected"); } }
        }

        /// <summary>
        /// Changing the tolerance judgement enables the matching S1 to S4 boxes.
        /// </summary>
        public CboKeyValue Cmb_param_08_tolerance_jud_setting_selected
        {
            get { return _cmb_param_08_tolerance_jud_setting_selected; }
            set
            {
                if (_cmb_param_08_tolerance_jud_setting_selected != value)
                {
                    _cmb_param_08_tolerance_jud_setting_selected = value;
                    OnPropertyChanged("Cmb_param_08_tolerance_jud_setting_selected");
                    // Runs only on a reference change, so FillParamSelections assigning the same
                    // list entry again leaves the enable state as it is.
                    HandleEnableByToleranceJudSettingForCH();
                }
            }
        }

        public CboKeyValue Cmb_param_10_err_all_go_selected
        {
            get { return _cmb_param_10_err_all_go_selected; }
            set { if (_cmb_param_10_err_all_go_selected != value) { _cmb_param_10_err_all_go_selected = value; OnPropertyChanged("Cmb_param_10_err_all_go_selected"); } }
        }

        public CboKeyValue Cmb_param_09_display_at_start_selected
        {
            get { return _cmb_param_09_display_at_start_selected; }
            set { if (_cmb_param_09_display_at_start_selected != value) { _cmb_param_09_display_at_start_selected = value; OnPropertyChanged("Cmb_param_09_display_at_start_selected"); } }
        }

        public CboKeyValue Cmb_param_11_CH_coupling_selection_selected
        {
            get { return _cmb_param_11_CH_coupling_selection_selected; }
            set { if (_cmb_param_11_CH_coupling_selection_selected != value) { _cmb_param_11_CH_coupling_selection_selected = value; OnPropertyChanged("Cmb_param_11_CH_coupling_selection_selected"); } }
        }

        public CboKeyValue Cmb_param_12_origin_redetection_selected
        {
            get { return _cmb_param_12_origin_redetection_selected; }
            set { if (_cmb_param_12_origin_redetection_selected != value) { _cmb_param_12_origin_redetection_selected = value; OnPropertyChanged("Cmb_param_12_origin_redetection_selected"); } }
        }

        public CboKeyValue Cmb_param_13_preset_IO_selected
        {
            get { return _cmb_param_13_preset_IO_selected; }
            set { if (_cmb_param_13_preset_IO_selected != value) { _cmb_param_13_preset_IO_selected = value; OnPropertyChanged("Cmb_param_13_preset_IO_selected"); } }
        }

        public CboKeyValue Cmb_param_14_ch_affected_clear_selected
        {
            get { return _cmb_param_14_ch_affected_clear_selected; }
            set { if (_cmb_param_14_ch_affected_clear_selected != value) { _cmb_param_14_ch_affected_clear_selected = value; OnPropertyChanged("Cmb_param_14_ch_affected_clear_selected"); } }
        }

        public CboKeyValue Cmb_param_15_peak_value_preset_selected
        {
            get { return _cmb_param_15_peak_value_preset_selected; }
            set { if (_cmb_param_15_peak_value_preset_selected != value) { _cmb_param_15_peak_value_preset_selected = value; OnPropertyChanged("Cmb_param_15_peak_value_preset_selected"); } }
        }

        public CboKeyValue Cmb_param_16_smooting_selected
        {
            get { return _cmb_param_16_smooting_selected; }
            set { if (_cmb_param_16_smooting_selected != value) { _cmb_param_16_smooting_selected = value; OnPropertyChanged("Cmb_param_16_smooting_selected"); } }
        }

        public CboKeyValue Cmb_param_17_speed_sample_selected
        {
            get { return _cmb_param_17_speed_sample_selected; }
            set { if (_cmb_param_17_speed_sample_selected != value) { _cmb_param_17_speed_sample_selected = value; OnPropertyChanged("Cmb_param_17_speed_sample_selected"); } }
        }

        public CboKeyValue Cmb_param_18_hide_lowest_order_selected
        {
            get { return _cmb_param_18_hide_lowest_order_selected; }
            set { if (_cmb_param_18_hide_lowest_order_selected != value) { _cmb_param_18_hide_lowest_order_selected = value; OnPropertyChanged("Cmb_param_18_hide_lowest_order_selected"); } }
        }

        /// <summary>
        /// Apply treats a key that differs from the device's Param_19 as a new counter ID and takes
        /// its renaming path. A null selection never does.
        /// </summary>
        public CboKeyValue Cmb_param_19_arbitary_id_selected
        {
            get { return _cmb_param_19_arbitary_id_selected; }
            set { if (_cmb_param_19_arbitary_id_selected != value) { _cmb_param_19_arbitary_id_selected = value; OnPropertyChanged("Cmb_param_19_arbitary_id_selected"); } }
        }

        public CboKeyValue Cmb_param_20_power_save_selected
        {
            get { return _cmb_param_20_power_save_selected; }
            set { if (_cmb_param_20_power_save_selected != value) { _cmb_param_20_power_save_selected = value; OnPropertyChanged("Cmb_param_20_power_save_selected"); } }
        }

        /// <summary>
        /// Changing the unit shows the resolution list of that unit.
        /// </summary>
        public CboKeyValue Cmb_param_22_unit_selected
        {
            get { return _cmb_param_22_unit_selected; }
            set
            {
                if (_cmb_param_22_unit_selected != value)
                {
                    _cmb_param_22_unit_selected = value;
                    OnPropertyChanged("Cmb_param_22_unit_selected");
                    // Keeps the visible resolution list matched to the unit. The resolution
                    // selections themselves stay as they are.
                    GetForVisbleOrHidenEjcounterControls();
                }
            }
        }

        #endregion

        #endregion

        #region Handle for Views

        #region IF Combobox
        /// <summary>
        /// Public backing field of the unit list. GetIfDevicesConnecting replaces it through the
        /// property.
        /// </summary>
        public ObservableCollection<ModuleIF> _moduleIFsConnectting;
        public ObservableCollection<ModuleIF> ModuleIFsConnectting
        {
            get
            {
                return _moduleIFsConnectting;
            }
            set
            {
                if (this._moduleIFsConnectting != value)
                {
                    this._moduleIFsConnectting = value;
                    this.OnPropertyChanged("ModuleIFsConnectting");
                }
            }
        }
        /// <summary>
        /// The constructor selects the unit it already paused, so the swap below is skipped then. A
        /// later user pick resumes the old unit, pauses the new one, makes it ModuleIFCurrent, and
        /// reloads its counters, which selects a counter and refills the form.
        /// </summary>
        public ModuleIF ModuleIFSelected
        {
            get
            {
                return this._moduleIFSelected;
            }
            set
            {
                if (this._moduleIFSelected != value)
                {
                    this._moduleIFSelected = value;
                    this.OnPropertyChanged("ModuleIFSelected");
                    // Only the unit the dialog targets stays paused: the one left is resumed.
                    if (this.ModuleIFCurrent != null && this.ModuleIFCurrent != value)
                    {
                        this.ModuleIFCurrent.waitHandle.Set();
                        // A null pick resumes the old unit and pauses nothing.
                        value?.waitHandle.Reset();
                    }
                    // After a null pick ModuleIFCurrent is null, and
                    // GetEjcounterListOfIFConnecting then yields an empty list and no counter.
                    this.ModuleIFCurrent = ModuleIFSelected;
                    // Must follow the assignment above, because the counter list is read from
                    // ModuleIFCurrent.
                    GetEjcounterListOfIFConnecting();
                }
            }
        }
        #endregion


        #region EJCounter

        private ObservableCollection<EJCounter> _eJCountersSettingList;
        /// <summary>
        /// Replaced as a whole by GetEjcounterListOfIFConnecting each time the unit changes or
        /// Apply renames a counter.
        /// </summary>
        public ObservableCollection<EJCounter> EJCountersSettingList
        {
            get
            {
                return _eJCountersSettingList;
            }
            set
            {
                if (this._eJCountersSettingList != value)
                {
                    this._eJCountersSettingList = value;
                    this.OnPropertyChanged("EJCountersSettingList");
                }
            }
        }

        /// <summary>
        /// Picking a counter makes it the target of all later commands. Its ID replaces
        /// EJCounterSelectedId, the channel IDs are rebuilt, the arbitrary ID list is adjusted, and
        /// the form is refilled from the counter. Setting null only notifies.
        /// </summary>
        public EJCounter EJCounterSelectedSetting
        {
            get
            {
                return this._eJCounterSelectedSetting;
            }
            set
            {
                if (this._eJCounterSelectedSetting != value)
                {
                    this._eJCounterSelectedSetting = value;
                    this.OnPropertyChanged("EJCounterSelectedSetting");
                    if (this._eJCounterSelectedSetting != null)
                    {
                        EJCounterSelectedId = this._eJCounterSelectedSetting.EJCounterID;

                        // Joins unit ID, counter ID and "1", then drops that last character again,
                        // so baseId is unit ID plus counter ID. Unit 3 and counter "02" give
                        // "3021", then "302", then channel IDs "3021" and "3022". ModuleIFCurrent
                        // must be non-null here.
                        var baseId = ModuleIFCurrent.IFModuleID + EJCounterSelectedId + 1.ToString();
                        baseId = baseId.Substring(0, baseId.Length - 1);

                        TxtCH1_Id = baseId + 1;
                        TxtCH2_Id = baseId + 2;

                        // Drops the first two characters of the label for message key
                        // 119_CounterSettingDialog_4549, which is the first suffix
                        // GetParam_19_arbitaryId reads. What is left is appended to the counter ID
                        // as entry 0's text.
                        string autoSuffix = MessageBoxView.GetMessageOfKey(string.Empty, "119_CounterSettingDialog_4549");
                        autoSuffix = autoSuffix.Substring(2);

                        // TryParse leaves 0 for a non-numeric ID, so such an ID takes the below-50
                        // branch.
                        int numberOfEjcounterId = 0;
                        int.TryParse(this._eJCounterSelectedSetting.EJCounterID, out numberOfEjcounterId);

                        int numberOfEjcounterId_Old = 0;
                        int.TryParse(this._eJCounterSelectedSetting.EJCounterID_Old, out numberOfEjcounterId_Old);

                        // Below 50, entry 0 is changed in place, e.g. ID "07" gets key "07" and
                        // text "07" plus the suffix. The collection raises no change event for
                        // that, and the selection is left for FillParamSelections to set from
                        // Param_19.
                        if (numberOfEjcounterId < 50)
                        {
                            Cmb_param_19_arbitary_id[0].Key = this._eJCounterSelectedSetting.EJCounterID;
                            Cmb_param_19_arbitary_id[0].Value = this._eJCounterSelectedSetting.EJCounterID + autoSuffix;
                        }
                        else
                        {
                            // From 50 up, the matching entry is selected. No match leaves the
                            // selection unchanged, and several matches leave the last one.
                            for (int i = 0; i < Cmb_param_19_arbitary_id.Count; i++)
                            {
                                if (Cmb_param_19_arbitary_id[i].Key == this._eJCounterSelectedSetting.EJCounterID)
                                {
                                    Cmb_param_19_arbitary_id_selected = Cmb_param_19_arbitary_id[i];
                                }
                            }
                        }

                        // The form is refilled for the new counter only after its ID is in
                        // EJCounterSelectedId, because the lookup uses that ID.
                        GetIFSelectedDeviceData();
                        GetForVisbleOrHidenEjcounterControls();
                    }
                }
            }
        }

        #endregion


        #region XML

        private ObservableCollection<XmlCH> _xmlCHesSetting;
        private ObservableCollection<XmlCHArithmetic> _xmlCHArithmeticsSetting;
        private EJCounter _eJCounterSelectedSetting;
        private XmlCH _xmlCHSelectedSetting;
        private XmlCHArithmetic _xmlCHArithmeticSelectedSetting;
        private ModuleIF _moduleIFSelected;
        #endregion

        #endregion

        #endregion

        #region Form and device

        /// <summary>
        /// Unit code of parameter 22 for inch; any other code is mm.
        /// </summary>
        private const string UNIT_SELECTED_INCH = "01";

        /// <summary>
        /// Lists the connected units that have their counters, and selects the dialog's unit, which
        /// loads its counters.
        /// </summary>
        private void GetIfDevicesConnecting()
        {
            // Keeps only units whose port status is ConnectedComport and whose counter list is not
            // null. ModuleIFCurrent may still be missing from this list.
            ModuleIFsConnectting = new ObservableCollection<ModuleIF>(ThreadCheckUSB.GetlistModuleIFConnect()
                .Where(m => m.StatusConnectComPort == Utility.StatusConnectComPort.ConnectedComport && m.ListEJCounter != null));
            // The previous selection is null on the first call, so a non-null current unit always
            // runs the setter here and loads its counters.
            ModuleIFSelected = ModuleIFCurrent;
        }

        /// <summary>
        /// Lists the counters of the selected unit and selects the one with the selected ID, else the
        /// first.
        /// </summary>
        private void GetEjcounterListOfIFConnecting()
        {
            // A null unit or counter list gives an empty list. Otherwise the counters are copied
            // into a new collection, so list changes here do not touch the unit's own list.
            EJCountersSettingList = new ObservableCollection<EJCounter>(
                ModuleIFCurrent == null || ModuleIFCurrent.ListEJCounter == null ? new List<EJCounter>() : ModuleIFCurrent.ListEJCounter);
            // Prefers the counter with the selected ID, else the first, else null. With counters
            // "01" and "02" and selected ID "05", "01" is chosen and the setter makes "01" the
            // selected ID. Re-choosing the object already selected does not run the setter.
            EJCounterSelectedSetting = EJCountersSettingList.FirstOrDefault(e => e.EJCounterID == EJCounterSelectedId) ?? EJCountersSettingList.FirstOrDefault();
        }

        /// <summary>
        /// Fills the form with the selected counter's values as the device last reported them.
        /// </summary>
        private void GetIFSelectedDeviceData()
        {
            try
            {
                // Any exception from the lookup or the fill is logged. Fields already assigned
                // before it keep their new values.
                FillFormFromEjcounter(Utility.GetEjcounterById(ModuleIFCurrent, EJCounterSelectedId));
            }
            catch (Exception ex)
            {
                _logger.Error($"Error {ex.Message}");
            }
        }

        /// <summary>
        /// Copies a counter's parameters into the combobox selections and its channels' name, limits,
        /// preset and peak mode into the channel tabs.
        /// </summary>
        private void FillFormFromEjcounter(EJCounter ejCounter)
        {
            // A counter that isn't found leaves the form exactly as it was.
            if (ejCounter == null)
            {
                return;
            }

            // Parameters first, so the tolerance and unit setters update enable state and
            // resolution visibility before the channel values arrive.
            FillParamSelections(ejCounter.parameterEJ);
            // Channels other than IDs 1 and 2 are skipped. A repeated ID overwrites the tab with
            // the later channel.
            foreach (CH ch in ejCounter.ListCH)
            {
                if (ch.ID == 1)
                {
                    TxtCH1_name = ch.Name;
                    TxtCH1_S1_lower = ch.S1;
                    TxtCH1_S2 = ch.S2;
                    TxtCH1_S3 = ch.S3;
                    TxtCH1_S4_upper = ch.S4;
                    TxtCH1_Preset_value = ch.Preset;
                    // A peak mode key that is missing from the list keeps the current selection,
                    // because GetItemByKey falls back to it.
                    CmbCH1_PeakMode_selected = GetItemByKey(CmbCH1_peakMode, ch.Peakmode, CmbCH1_PeakMode_selected);
                }
                else if (ch.ID == 2)
                {
                    TxtCH2_name = ch.Name;
                    TxtCH2_S1_lower = ch.S1;
                    TxtCH2_S2 = ch.S2;
                    TxtCH2_S3 = ch.S3;
                    TxtCH2_S4_upper = ch.S4;
                    TxtCH2_Preset_value = ch.Preset;
                    CmbCH2_PeakMode_selected = GetItemByKey(CmbCH2_peakMode, ch.Peakmode, CmbCH2_PeakMode_selected);
                }
            }
        }

        /// <summary>
        /// Selects in every parameter combobox the entry whose key is the parameter's value. A value
        /// no entry has (e.g. Param_01, which files and templates do not keep) leaves the selection.
        /// </summary>
        private void FillParamSelections(EJCounterParameter parameter)
        {
            // A null parameter set leaves every selection unchanged.
            if (parameter == null)
            {
                return;
            }

            // Unit first, so its setter switches the visible resolution list before the resolution
            // selections are assigned.
            Cmb_param_22_unit_selected = GetItemByKey(Cmb_param_22_unit, parameter.Param_22, Cmb_param_22_unit_selected);
            Cmb_param_01_key_protect_selected = GetItemByKey(Cmb_param_01_key_protect, parameter.Param_01, Cmb_param_01_key_protect_selected);
            Cmb_param_03_display_mode_selected = GetItemByKey(Cmb_param_03_display_mode, parameter.Param_03, Cmb_param_03_display_mode_selected);
            // The resolution codes are the same in both units, so both lists follow the parameter.
            Cmb_param_04_resolution_A_parameters_selected_MM = GetItemByKey(Cmb_param_04_resolution_A_parameters_MM, parameter.Param_04_A, Cmb_param_04_resolution_A_parameters_selected_MM);
            Cmb_param_04_resolution_A_parameters_selected_IN = GetItemByKey(Cmb_param_04_resolution_A_parameters_IN, parameter.Param_04_A, Cmb_param_04_resolution_A_parameters_selected_IN);
            Cmb_param_04_resolution_B_parameters_selected_MM = GetItemByKey(Cmb_param_04_resolution_B_parameters_MM, parameter.Param_04_B, Cmb_param_04_resolution_B_parameters_selected_MM);
            Cmb_param_04_resolution_B_parameters_selected_IN = GetItemByKey(Cmb_param_04_resolution_B_parameters_IN, parameter.Param_04_B, Cmb_param_04_resolution_B_parameters_selected_IN);
            Cmb_param_05_detect_function_selected = GetItemByKey(Cmb_param_05_detect_function, parameter.Param_05, Cmb_param_05_detect_function_selected);
            Cmb_param_06_count_direction_A_parameters_selected = GetItemByKey(Cmb_param_06_count_direction_A_parameters, parameter.Param_06_A, Cmb_param_06_count_direction_A_parameters_selected);
            Cmb_param_06_count_direction_B_parameters_selected = GetItemByKey(Cmb_param_06_count_direction_B_parameters, parameter.Param_06_B, Cmb_param_06_count_direction_B_parameters_selected);
            Cmb_param_07_origin_direction_A_parameters_selected = GetItemByKey(Cmb_param_07_origin_direction_A_parameters, parameter.Param_07_A, Cmb_param_07_origin_direction_A_parameters_selected);
            Cmb_param_07_origin_direction_B_parameters_selected = GetItemByKey(Cmb_param_07_origin_direction_B_parameters, parameter.Param_07_B, Cmb_param_07_origin_direction_B_parameters_selected);
            // Assigning a different parameter 08 entry runs HandleEnableByToleranceJudSettingForCH
            // through the setter, which updates the S1 to S4 boxes of both channels.
            Cmb_param_08_tolerance_jud_setting_selected = GetItemByKey(Cmb_param_08_tolerance_jud_setting, parameter.Param_08, Cmb_param_08_tolerance_jud_setting_selected);
            Cmb_param_09_display_at_start_selected = GetItemByKey(Cmb_param_09_display_at_start, parameter.Param_09, Cmb_param_09_display_at_start_selected);
            Cmb_param_10_err_all_go_selected = GetItemByKey(Cmb_param_10_err_all_go, parameter.Param_10, Cmb_param_10_err_all_go_selected);
            Cmb_param_11_CH_coupling_selection_selected = GetItemByKey(Cmb_param_11_CH_coupling_selection, parameter.Param_11, Cmb_param_11_CH_coupling_selection_selected);
            Cmb_param_12_origin_redetection_selected = GetItemByKey(Cmb_param_12_origin_redetection, parameter.Param_12, Cmb_param_12_origin_redetection_selected);
            Cmb_param_13_preset_IO_selected = GetItemByKey(Cmb_param_13_preset_IO, parameter.Param_13, Cmb_param_13_preset_IO_selected);
            Cmb_param_14_ch_affected_clear_selected = GetItemByKey(Cmb_param_14_ch_affected_clear, parameter.Param_14, Cmb_param_14_ch_affected_clear_selected);
            Cmb_param_15_peak_value_preset_selected = GetItemByKey(Cmb_param_15_peak_value_preset, parameter.Param_15, Cmb_param_15_peak_value_preset_selected);
            Cmb_param_16_smooting_selected = GetItemByKey(Cmb_param_16_smooting, parameter.Param_16, Cmb_param_16_smooting_selected);
            Cmb_param_17_speed_sample_selected = GetItemByKey(Cmb_param_17_speed_sample, parameter.Param_17, Cmb_param_17_speed_sample_selected);
            Cmb_param_18_hide_lowest_order_selected = GetItemByKey(Cmb_param_18_hide_lowest_order, parameter.Param_18, Cmb_param_18_hide_lowest_order_selected);
            // For a counter ID below 50, EJCounterSelectedSetting rewrote entry 0's key to that
            // ID, so a Param_19 equal to the ID selects entry 0.
            Cmb_param_19_arbitary_id_selected = GetItemByKey(Cmb_param_19_arbitary_id, parameter.Param_19, Cmb_param_19_arbitary_id_selected);
            Cmb_param_20_power_save_selected = GetItemByKey(Cmb_param_20_power_save, parameter.Param_20, Cmb_param_20_power_save_selected);
        }

        /// <summary>
        /// Returns the first entry whose key equals the given key, else current. Keys "00", "01",
        /// "02" and key "02" give the third entry, and key "05" gives current unchanged. The list
        /// must not be null.
        /// </summary>
        private static CboKeyValue GetItemByKey(ObservableCollection<CboKeyValue> list, string key, CboKeyValue current)
        {
            return list.FirstOrDefault(item => item.Key == key) ?? current;
        }

        /// <summary>
        /// Null-safe key read. Callers compare the result with the "00", "01" and
        /// UNIT_SELECTED_INCH codes, and null matches none of them.
        /// </summary>
        private static string GetKey(CboKeyValue item)
        {
            return item == null ? null : item.Key;
        }

        /// <summary>
        /// The form's parameters as a counter template stores them; resolution from the list of the
        /// selected unit.
        /// </summary>
        private XmlEJCounterParameter GetEjcounterParameterOnForm()
        {
            // With no unit selected, isInch is false and the mm resolutions are saved.
            bool isInch = GetKey(Cmb_param_22_unit_selected) == UNIT_SELECTED_INCH;
            XmlEJCounterParameter parameter = new XmlEJCounterParameter();
            parameter.Param_03 = GetKey(Cmb_param_03_display_mode_selected);
            // Only the resolution list of the selected unit is stored. The other unit's selection
            // is left out of the template.
            parameter.Param_04_A = GetKey(isInch ? Cmb_param_04_resolution_A_parameters_selected_IN : Cmb_param_04_resolution_A_parameters_selected_MM);
            parameter.Param_04_B = GetKey(isInch ? Cmb_param_04_resolution_B_parameters_selected_IN : Cmb_param_04_resolution_B_parameters_selected_MM);
            parameter.Param_05 = GetKey(Cmb_param_05_detect_function_selected);
            parameter.Param_06_A = GetKey(Cmb_param_06_count_direction_A_parameters_selected);
            parameter.Param_06_B = GetKey(Cmb_param_06_count_direction_B_parameters_selected);
            parameter.Param_07_A = GetKey(Cmb_param_07_origin_direction_A_parameters_selected);
            parameter.Param_07_B = GetKey(Cmb_param_07_origin_direction_B_parameters_selected);
            parameter.Param_08 = GetKey(Cmb_param_08_tolerance_jud_setting_selected);
            parameter.Param_09 = GetKey(Cmb_param_09_display_at_start_selected);
            parameter.Param_10 = GetKey(Cmb_param_10_err_all_go_selected);
            parameter.Param_11 = GetKey(Cmb_param_11_CH_coupling_selection_selected);
            parameter.Param_12 = GetKey(Cmb_param_12_origin_redetection_selected);
            parameter.Param_13 = GetKey(Cmb_param_13_preset_IO_selected);
            parameter.Param_14 = GetKey(Cmb_param_14_ch_affected_clear_selected);
            parameter.Param_15 = GetKey(Cmb_param_15_peak_value_preset_selected);
            parameter.Param_16 = GetKey(Cmb_param_16_smooting_selected);
            parameter.Param_17 = GetKey(Cmb_param_17_speed_sample_selected);
            parameter.Param_18 = GetKey(Cmb_param_18_hide_lowest_order_selected);
            parameter.Param_19 = GetKey(Cmb_param_19_arbitary_id_selected);
            parameter.Param_20 = GetKey(Cmb_param_20_power_save_selected);
            parameter.Param_22 = GetKey(Cmb_param_22_unit_selected);
            return parameter;
        }

        private void RefreshEjcounterAfterSelectTheTemplate()
        {
            // Clearing the template selection to null leaves the form and the name as they are.
            if (XmlEJCounterSelectedTemplate != null)
            {
                // Taking the template's name means saving again matches the selected template's
                // name, so SaveEjcounterTemplate overwrites it without asking.
                EjcounterName = XmlEJCounterSelectedTemplate.Name;
                // The XML parameters are converted to the device parameter type so the same
                // FillParamSelections path applies. Values that match no list entry keep the
                // current selection.
                FillParamSelections(DataExtensionConverter.ConvertToEJCounterParameter(XmlEJCounterSelectedTemplate.parameterEJ));
            }
        }

        /// <summary>
        /// Tolerance judgement "00" uses S1 and S4, "01" S1 to S4 (as ValidateByToleranceForSettingChanel
        /// checks them), any other code no limits: the unused boxes and the setting button are disabled.
        /// </summary>
        private void HandleEnableByToleranceJudSettingForCH()
        {
            // Key "00" gives isS1S4 true and isS2S3 false, so S1 and S4 are enabled and white
            // while S2 and S3 are disabled and light grey. Key "01" enables all four. Any other
            // key or no selection disables all four and the tolerance button.
            string key = GetKey(Cmb_param_08_tolerance_jud_setting_selected);
            bool isS1S4 = key == TOLERANCE_SELECTED_0 || key == TOLERANCE_SELECTED_1;
            bool isS2S3 = key == TOLERANCE_SELECTED_1;

            // Both channels always get the same state, because the tolerance code is a counter
            // parameter and not a per-channel one.
            IsEnabledCH1S1 = isS1S4;
            IsEnabledCH1S2 = isS2S3;
            IsEnabledCH1S3 = isS2S3;
            IsEnabledCH1S4 = isS1S4;
            IsEnabledCH1ToleranceSetting = isS1S4;
            BrushObjBackgroundColorCH1S1 = GetBackgroundBrush(isS1S4);
            BrushObjBackgroundColorCH1S2 = GetBackgroundBrush(isS2S3);
            BrushObjBackgroundColorCH1S3 = GetBackgroundBrush(isS2S3);
            BrushObjBackgroundColorCH1S4 = GetBackgroundBrush(isS1S4);

            IsEnabledCH2S1 = isS1S4;
            IsEnabledCH2S2 = isS2S3;
            IsEnabledCH2S3 = isS2S3;
            IsEnabledCH2S4 = isS1S4;
            IsEnabledCH2ToleranceSetting = isS1S4;
            BrushObjBackgroundColorCH2S1 = GetBackgroundBrush(isS1S4);
            BrushObjBackgroundColorCH2S2 = GetBackgroundBrush(isS2S3);
            BrushObjBackgroundColorCH2S3 = GetBackgroundBrush(isS2S3);
            BrushObjBackgroundColorCH2S4 = GetBackgroundBrush(isS1S4);
        }

        private static Brush GetBackgroundBrush(bool isEnabled)
        {
            // A new brush on every call, parsed from the colour name by WPF's BrushConverter.
            return (Brush)new BrushConverter().ConvertFromString(isEnabled ? "White" : "LightGray");
        }

        /// <summary>
        /// Shows the resolution list of the selected unit: inch or mm.
        /// </summary>
        private void GetForVisbleOrHidenEjcounterControls()
        {
            // Only key "01" counts as inch. Any other key, or no selection, shows the mm list.
            bool isInch = GetKey(Cmb_param_22_unit_selected) == UNIT_SELECTED_INCH;
            IsVisibleCmbResolutionIN = isInch;
            IsVisibleCmbResolutionMM = !isInch;
        }

        #region Combobox lists

        //1. Key Protect
        private void GetParam_01_keyProtect()
        {
            // Each loader reads labels from the resource dictionary by numeric key range and
            // prefix into its field through out. No notification is raised, so they have to run
            // before the view binds.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_01_key_protect, 83, 84, 27, 0, "_CounterSettingDialog_", true);
        }

        //3. DisplayMode
        private void GetParam_03_displayMode()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_03_display_mode, 86, 93, 29, 0, "_CounterSettingDialog_", true);
        }

        //4. Resolution of CH1, in mm and in inch
        private void GetParam_04_resolution_A_Parameters()
        {
            // CH1 reads the same label ranges as the CH2 loader below but into its own fields, so
            // each channel's resolution keeps a separate selection.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_04_resolution_A_parameters_MM, 59, 62, 14, 0, "_CounterSettingDialog_", true);
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_04_resolution_A_parameters_IN, 64, 67, 162, 0, "_CounterSettingDialog_", true);
        }

        //4. Resolution of CH2, in mm and in inch
        private void GetParam_04_resolution_B_Parameters()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_04_resolution_B_parameters_MM, 59, 62, 14, 0, "_CounterSettingDialog_", true);
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_04_resolution_B_parameters_IN, 64, 67, 162, 0, "_CounterSettingDialog_", true);
        }

        //5. Detect function
        private void GetParam_05_detectFunction()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_05_detect_function, 79, 80, 24, 0, "_CounterSettingDialog_", true);
        }

        //6. Count Direction
        private void GetParam_06_countDirection_A_Parameters()
        {
            // Count direction uses different label ranges for CH1 and CH2, unlike resolution.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_06_count_direction_A_parameters, 69, 70, 18, 0, "_CounterSettingDialog_", true);
        }

        private void GetParam_06_countDirection_B_Parameters()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_06_count_direction_B_parameters, 71, 72, 19, 0, "_CounterSettingDialog_", true);
        }

        //7. Origin Direction
        private void GetParam_07_originDirection_A_Parameters()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_07_origin_direction_A_parameters, 74, 75, 21, 0, "_CounterSettingDialog_", true);
        }

        private void GetParam_07_originDirection_B_Parameters()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_07_origin_direction_B_parameters, 76, 77, 22, 0, "_CounterSettingDialog_", true);
        }

        //8. Tolerance Judmg Setting
        private void GetParam_08_tolerance_jud_setting()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_08_tolerance_jud_setting, 108, 110, 39, 0, "_CounterSettingDialog_", true);
        }

        //9. Display at start
        private void GetParam_09_display_at_start()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_09_display_at_start, 95, 96, 31, 0, "_CounterSettingDialog_", true);
        }

        //10. Err output at all GO
        private void GetParam_10_err_all_go()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_10_err_all_go, 128, 129, 52, 0, "_CounterSettingDialog_", true);
        }

        //11. CH Coupling Selection
        private void GetParam_11_CH_couplingSelection()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_11_CH_coupling_selection, 138, 139, 58, 0, "_CounterSettingDialog_", true);
        }

        //12. Origin re-detection
        private void GetParam_12_originRedetection()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_12_origin_redetection, 131, 133, 54, 0, "_CounterSettingDialog_", true);
        }

        //13 Preset(IO)
        private void GetParam_13_PresetIO()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_13_preset_IO, 141, 142, 60, 0, "_CounterSettingDialog_", true);
        }

        //14. CH affected clear
        private void GetParam_14_ch_affectedClear()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_14_ch_affected_clear, 135, 136, 56, 0, "_CounterSettingDialog_", true);
        }

        //15 Peak Value preset
        private void GetParam_15_peakValuePreset()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_15_peak_value_preset, 112, 113, 41, 0, "_CounterSettingDialog_", true);
        }

        //16 Smooting
        private void GetParam_16_smooting()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_16_smooting, 98, 100, 33, 0, "_CounterSettingDialog_", true);
        }

        //17 Speed sample
        private void GetParam_17_speedSample()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_17_speed_sample, 115, 117, 43, 0, "_CounterSettingDialog_", true);
        }

        //18 Hide lowest order
        private void GetParam_18_hideLowestOrder()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_18_hide_lowest_order, 102, 103, 35, 0, "_CounterSettingDialog_", true);
        }

        //19 Arbitrary ID: entry 0 stands for the counter's own ID below 50 (EJCounterSelectedSetting rewrites it)
        private void GetParam_19_arbitaryId()
        {
            // Read by key suffix instead of prefix. EJCounterSelectedSetting rewrites entry 0's
            // key and text for counter IDs below 50.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeySuffixes(out _cmb_param_19_arbitary_id, 4549, 4599, 119, false);
        }

        //20 Power save
        private void GetParam_20_powerSave()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeySuffixes(out _cmb_param_20_power_save, 3700, 3799, 106, true);
        }

        //22. Unit
        private void GetParam_22_unit()
        {
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_22_unit, 122, 123, 47, 0, "_CounterSettingDialog_", true);
        }

        /// <summary>
        /// Peak modes (labels 164 to 167); their keys are "00" to "03" by position, the codes of SPK.
        /// </summary>
        private void GetCH1_PeakModes()
        {
            // Each channel calls GetPeakModes separately, so the two lists hold different objects.
            _cmbCH1_peakMode = GetPeakModes();
        }

        private void GetCH2_PeakModes()
        {
            _cmbCH2_peakMode = GetPeakModes();
        }

        private static ObservableCollection<CboKeyValue> GetPeakModes()
        {
            ObservableCollection<CboKeyValue> peakModes;
            // Reads the peak mode labels. Their keys are overwritten just below, so the resource
            // keys themselves never reach a command or template.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out peakModes, 164, 167, 90, 0, "_CounterSettingDialog_", true);
            for (var i = 0; i < peakModes.Count; i++)
            {
                // Key by index: 0 gives "00" and 3 gives "03". The two-digit form holds only for
                // fewer than ten entries.
                peakModes[i].Key = "0" + i.ToString();
            }
            return peakModes;
        }

        /// <summary>
        /// Selects the first entry of every list, without notification: this runs in the constructor
        /// before any binding.
        /// </summary>
        private void GetComboboxSelectedDefault()
        {
            // FirstOrDefault gives null for an empty list, but a list that is still null throws,
            // so every loader has to run before this.
            _cmb_param_01_key_protect_selected = _cmb_param_01_key_protect.FirstOrDefault();
            _cmb_param_03_display_mode_selected = _cmb_param_03_display_mode.FirstOrDefault();
            _cmb_param_04_resolution_A_parameters_selected_MM = _cmb_param_04_resolution_A_parameters_MM.FirstOrDefault();
            _cmb_param_04_resolution_B_parameters_selected_MM = _cmb_param_04_resolution_B_parameters_MM.FirstOrDefault();
            _cmb_param_04_resolution_A_parameters_selected_IN = _cmb_param_04_resolution_A_parameters_IN.FirstOrDefault();
            _cmb_param_04_resolution_B_parameters_selected_IN = _cmb_param_04_resolution_B_parameters_IN.FirstOrDefault();
            _cmb_param_05_detect_function_selected = _cmb_param_05_detect_function.FirstOrDefault();
            _cmb_param_06_count_direction_A_parameters_selected = _cmb_param_06_count_direction_A_parameters.FirstOrDefault();
            _cmb_param_06_count_direction_B_parameters_selected = _cmb_param_06_count_direction_B_parameters.FirstOrDefault();
            _cmb_param_07_origin_direction_A_parameters_selected = _cmb_param_07_origin_direction_A_parameters.FirstOrDefault();
            _cmb_param_07_origin_direction_B_parameters_selected = _cmb_param_07_origin_direction_B_parameters.FirstOrDefault();
            // Written to the field, so HandleEnableByToleranceJudSettingForCH does not run. The
            // constructor calls it itself right after setup.
            _cmb_param_08_tolerance_jud_setting_selected = _cmb_param_08_tolerance_jud_setting.FirstOrDefault();
            _cmb_param_09_display_at_start_selected = _cmb_param_09_display_at_start.FirstOrDefault();
            _cmb_param_10_err_all_go_selected = _cmb_param_10_err_all_go.FirstOrDefault();
            _cmb_param_11_CH_coupling_selection_selected = _cmb_param_11_CH_coupling_selection.FirstOrDefault();
            _cmb_param_12_origin_redetection_selected = _cmb_param_12_origin_redetection.FirstOrDefault();
            _cmb_param_13_preset_IO_selected = _cmb_param_13_preset_IO.FirstOrDefault();
            _cmb_param_14_ch_affected_clear_selected = _cmb_param_14_ch_affected_clear.FirstOrDefault();
            _cmb_param_15_peak_value_preset_selected = _cmb_param_15_peak_value_preset.FirstOrDefault();
            _cmb_param_16_smooting_selected = _cmb_param_16_smooting.FirstOrDefault();
            _cmb_param_17_speed_sample_selected = _cmb_param_17_speed_sample.FirstOrDefault();
            _cmb_param_18_hide_lowest_order_selected = _cmb_param_18_hide_lowest_order.FirstOrDefault();
            _cmb_param_19_arbitary_id_selected = _cmb_param_19_arbitary_id.FirstOrDefault();
            _cmb_param_20_power_save_selected = _cmb_param_20_power_save.FirstOrDefault();
            // Also bypasses the setter, so resolution visibility is not updated here. The
            // constructor's GetForVisbleOrHidenEjcounterControls call covers that.
            _cmb_param_22_unit_selected = _cmb_param_22_unit.FirstOrDefault();
            // Written directly because the key-based setters would take it anyway while the
            // selection is null.
            _cmbCH1_PeakMode_selected = _cmbCH1_peakMode.FirstOrDefault();
            _cmbCH2_PeakMode_selected = _cmbCH2_peakMode.FirstOrDefault();
        }

        #endregion

        #region Device commands

        private CommandInfo NewCommandInfo(string command)
        {
            CommandInfo commandInfo = new CommandInfo();
            // Addresses the command to ModuleIFCurrent's serial number, which is the unit selected
            // when the command is built.
            commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
            // The raw text such as "PZS,0022" goes through Utility.FormatCommand before it is
            // sent.
            commandInfo.Command = Utility.FormatCommand(command);
            return commandInfo;
        }

        /// <summary>
        /// Writes the commands straight to the unit's port: its poll loop is paused while the dialog
        /// is open.
        /// </summary>
        private void SendQueue(Queue<CommandInfo> queue)
        {
            // One CounterSettingHandleData for each batch. Commands are written in queue order,
            // and the object is disposed right after SendData returns.
            CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
            handleData.SendData();
            handleData.Dispose();
        }

        private void SendCommandToWriteDevice(string command)
        {
            // A one-command batch, used for WDA, RST and the FCI of a rename.
            Queue<CommandInfo> queue = new Queue<CommandInfo>();
            queue.Enqueue(NewCommandInfo(command));
            SendQueue(queue);
        }

        /// <summary>
        /// Asks for preset, S1 to S4 and status (peak mode) of both channels of the selected counter;
        /// the reader thread maps the replies into its channels.
        /// </summary>
        private void SendCommandReadCHDataFromDevice()
        {
            Queue<CommandInfo> queue = new Queue<CommandInfo>();
            // Twelve commands in all, channel 1 first: GPR, GS1 to GS4 and GST each. For counter
            // "02" the first is "GPR,0021" and the last "GST,0022".
            foreach (string chId in new[] { "1", "2" })
            {
                foreach (Utility.CommandKey key in new[] { Utility.CommandKey.GPR, Utility.CommandKey.GS1, Utility.CommandKey.GS2,
                    Utility.CommandKey.GS3, Utility.CommandKey.GS4, Utility.CommandKey.GST })
                {
                    // The enum name becomes the command word, since enum ToString gives the member
                    // name.
                    queue.Enqueue(NewCommandInfo(string.Format("{0},0{1}{2}", key, EJCounterSelectedId, chId)));
                }
            }
            SendQueue(queue);
        }

        /// <summary>
        /// Asks for every parameter of the selected counter on CH1 and the per-channel ones (04, 06,
        /// 07) also on CH2, as at connect.
        /// </summary>
        private void SendCommandReadParamFromDevice()
        {
            Queue<CommandInfo> queue = new Queue<CommandInfo>();
            // One GPM per enum member, in declaration order.
            foreach (Utility.PMNum_2 pmNum in Enum.GetValues(typeof(Utility.PMNum_2)))
            {
                // The number is padded to two digits, e.g. value 4 gives "GPM,0021,04" for counter
                // "02".
                queue.Enqueue(NewCommandInfo(string.Format("GPM,0{0}1,{1:00}", EJCounterSelectedId, (int)pmNum)));
                // These three parameters are also read on channel 2, where the B variants live,
                // e.g. "GPM,0022,04".
                if (pmNum == Utility.PMNum_2.PMNum_04 || pmNum == Utility.PMNum_2.PMNum_06 || pmNum == Utility.PMNum_2.PMNum_07)
                {
                    queue.Enqueue(NewCommandInfo(string.Format("GPM,0{0}2,{1:00}", EJCounterSelectedId, (int)pmNum)));
                }
            }
            SendQueue(queue);
        }

        /// <summary>
        /// Reads the selected counter's parameters and channels back and shows them.
        /// </summary>
        private void ReadDeviceSettingToForm()
        {
            // Parameters before channels, and both batches are sent before the fixed wait.
            SendCommandReadParamFromDevice();
            SendCommandReadCHDataFromDevice();
            // A one-second wait that blocks the calling thread, so the replies can reach the
            // counter object before the form reads it.
            System.Threading.Thread.Sleep(1000);
            GetIFSelectedDeviceData();
        }

        /// <summary>
        /// Puts back the counts of a Utility.GetValueCount snapshot into the channels of the
        /// connected units.
        /// </summary>
        private void GetOldValueCount(Dictionary<string, string> valueCount)
        {
            try
            {
                // Walks every connected unit, not only the dialog's. Units with no counter list
                // are skipped.
                foreach (ModuleIF moduleIF in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    if (moduleIF.ListEJCounter == null)
                    {
                        continue;
                    }
                    foreach (EJCounter ejCounter in moduleIF.ListEJCounter)
                    {
                        foreach (CH ch in ejCounter.ListCH)
                        {
                            string value;
                            // Channels with a null ID, or an ID absent from the snapshot, keep the
                            // count the read-back gave them.
                            if (ch.ID_IFEJForCH != null && valueCount.TryGetValue(ch.ID_IFEJForCH, out value))
                            {
                                ch.ValueCount = value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error {ex.Message}");
            }
        }

        /// <summary>
        /// Queues "PPM,0[counter][channel],[number],[code]" when the selection differs from the
        /// device's value.
        /// </summary>
        private void AddParamCommand(Queue<CommandInfo> queue, string chId, string pmNum, CboKeyValue selected, string deviceValue)
        {
            // Nothing is queued for a null selection or one whose key equals the device value.
            // Applying an unchanged form sends no PPM at all.
            if (selected != null && selected.Key != deviceValue)
            {
                // Counter "02", channel "2", number "04" and key "01" give "PPM,0022,04,01".
                queue.Enqueue(NewCommandInfo(string.Format("PPM,0{0}{1},{2},{3}", EJCounterSelectedId, chId, pmNum, selected.Key)));
            }
        }

        /// <summary>
        /// Sends the commands, reads the channels back and shows them, keeping the typed channel names
        /// and the shown counts as the preset and peak handlers do.
        /// </summary>
        private void SendCommandsAndRefreshChannels(params string[] commands)
        {
            // Names and counts are captured before the send, because the read-back below
            // overwrites both.
            string ch1Name = this.TxtCH1_name;
            string ch2Name = this.TxtCH2_name;
            var oldCountValue = Utility.GetValueCount();
            try
            {
                // The wait cursor is cleared on both the success path and the catch path.
                Mouse.OverrideCursor = Cursors.Wait;
                Queue<CommandInfo> queue = new Queue<CommandInfo>();
                foreach (string command in commands)
                {
                    queue.Enqueue(NewCommandInfo(command));
                }
                // Called with no commands, as CHToleranceSettingApply does when no limit code is
                // selected, an empty batch goes out before the read-back.
                SendQueue(queue);

                SendCommandReadCHDataFromDevice();
                // Half a second, shorter than ReadDeviceSettingToForm's wait, since only the
                // channel values are read back here.
                System.Threading.Thread.Sleep(500);
                GetIFSelectedDeviceData();
                // Puts the counts from the snapshot back after the read-back.
                GetOldValueCount(oldCountValue);

                // The success message follows whenever no exception was thrown. It does not depend
                // on what the device answered.
                Mouse.OverrideCursor = null;
                MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                _logger.Error("Error " + ex.Message);
            }

            // Restored on both paths, because GetIFSelectedDeviceData replaced them with the
            // device's names.
            this.TxtCH1_name = ch1Name;
            this.TxtCH2_name = ch2Name;
        }

        /// <summary>
        /// Channel digit of "CH1" / "CH2", else null.
        /// </summary>
        private static string GetChId(string chName)
        {
            switch (chName)
            {
                case CH1_NAME:
                    return "1";
                case CH2_NAME:
                    return "2";
                default:
                    return null;
            }
        }

        #endregion

        #region Command handlers

        /// <summary>
        /// Apply of the counter tab: writes the changed parameters with PPM (unit first, arbitrary ID
        /// last), reads them back and saves the unit's settings file.
        /// </summary>
        private void Apply(Window window)
        {
            string ch1Name = this.TxtCH1_name;
            string ch2Name = this.TxtCH2_name;
            // Snapshot of the counts so they can be put back after the read-back.
            var oldCountValue = Utility.GetValueCount();
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Compares the form with the counter object's parameters, which hold the values
                // last read from the device, so only differences are written. A null counter
                // throws on the next line and the catch only logs.
                EJCounter ejCounter = Utility.GetEjcounterById(ModuleIFCurrent, EJCounterSelectedId);
                EJCounterParameter parameter = ejCounter.parameterEJ;
                // The unit is taken from the form, not the device, so changing the unit and a
                // resolution in one Apply writes the new unit's resolution.
                bool isInch = GetKey(Cmb_param_22_unit_selected) == UNIT_SELECTED_INCH;
                // Computed before the send, while parameterEJ still holds the old ID. A null
                // selection never counts as a new ID.
                bool isNewId = GetKey(Cmb_param_19_arbitary_id_selected) != null && GetKey(Cmb_param_19_arbitary_id_selected) != parameter.Param_19;

                // Parameters 04, 06 and 07 are per channel: A on CH1, B on CH2; the others go to CH1.
                Queue<CommandInfo> queue = new Queue<CommandInfo>();
                // For counter "02", a unit key "01" that differs from the device gives
                // "PPM,0021,22,01".
                AddParamCommand(queue, "1", "22", Cmb_param_22_unit_selected, parameter.Param_22);
                AddParamCommand(queue, "1", "01", Cmb_param_01_key_protect_selected, parameter.Param_01);
                AddParamCommand(queue, "1", "03", Cmb_param_03_display_mode_selected, parameter.Param_03);
                AddParamCommand(queue, "1", "04", isInch ? Cmb_param_04_resolution_A_parameters_selected_IN : Cmb_param_04_resolution_A_parameters_selected_MM, parameter.Param_04_A);
                AddParamCommand(queue, "2", "04", isInch ? Cmb_param_04_resolution_B_parameters_selected_IN : Cmb_param_04_resolution_B_parameters_selected_MM, parameter.Param_04_B);
                AddParamCommand(queue, "1", "05", Cmb_param_05_detect_function_selected, parameter.Param_05);
                AddParamCommand(queue, "1", "06", Cmb_param_06_count_direction_A_parameters_selected, parameter.Param_06_A);
                AddParamCommand(queue, "2", "06", Cmb_param_06_count_direction_B_parameters_selected, parameter.Param_06_B);
                AddParamCommand(queue, "1", "07", Cmb_param_07_origin_direction_A_parameters_selected, parameter.Param_07_A);
                AddParamCommand(queue, "2", "07", Cmb_param_07_origin_direction_B_parameters_selected, parameter.Param_07_B);
                AddParamCommand(queue, "1", "08", Cmb_param_08_tolerance_jud_setting_selected, parameter.Param_08);
                AddParamCommand(queue, "1", "09", Cmb_param_09_display_at_start_selected, parameter.Param_09);
                AddParamCommand(queue, "1", "10", Cmb_param_10_err_all_go_selected, parameter.Param_10);
                AddParamCommand(queue, "1", "11", Cmb_param_11_CH_coupling_selection_selected, parameter.Param_11);
                AddParamCommand(queue, "1", "12", Cmb_param_12_origin_redetection_selected, parameter.Param_12);
                AddParamCommand(queue, "1", "13", Cmb_param_13_preset_IO_selected, parameter.Param_13);
                AddParamCommand(queue, "1", "14", Cmb_param_14_ch_affected_clear_selected, parameter.Param_14);
                AddParamCommand(queue, "1", "15", Cmb_param_15_peak_value_preset_selected, parameter.Param_15);
                AddParamCommand(queue, "1", "16", Cmb_param_16_smooting_selected, parameter.Param_16);
                AddParamCommand(queue, "1", "17", Cmb_param_17_speed_sample_selected, parameter.Param_17);
                AddParamCommand(queue, "1", "18", Cmb_param_18_hide_lowest_order_selected, parameter.Param_18);
                AddParamCommand(queue, "1", "20", Cmb_param_20_power_save_selected, parameter.Param_20);
                AddParamCommand(queue, "1", "19", Cmb_param_19_arbitary_id_selected, parameter.Param_19);
                // All changed parameters go out as one batch before any read-back.
                SendQueue(queue);

                // A new arbitrary ID renames the counter: the FCI reply makes the reply mapping
                // rename it and its channels, then the counter is selected again under its new ID.
                if (isNewId)
                {
                    // Keeps the current ID in EJCounterID_Old before the FCI reply renames the
                    // counter.
                    ejCounter.EJCounterID_Old = ejCounter.EJCounterID;
                    SendCommandToWriteDevice("FCI,00x0");
                    // Fixed half-second wait for the FCI reply. EJCounterID is read right after
                    // it, and if it has not changed yet the counter is reselected under its old
                    // ID.
                    System.Threading.Thread.Sleep(500);
                    EJCounterSelectedId = ejCounter.EJCounterID;
                    // Clearing the field without notifying makes the EJCounterSelectedSetting
                    // setter run again, even if the same counter object is found, so the channel
                    // IDs and arbitrary ID entry are rebuilt.
                    _eJCounterSelectedSetting = null;
                    // Rebuilds the counter list and selects the counter with the new ID, which
                    // also refills the form once.
                    GetEjcounterListOfIFConnecting();
                }

                // Reads back all parameters and channels from the counter now addressed, which is
                // the renamed one after a rename.
                ReadDeviceSettingToForm();
                // Recorded only when no exception was thrown before this point.
                EJCounterSelectedIdLastApply = EJCounterSelectedId;
                // The settings file is saved from the counter object after the read-back, so it
                // holds the device's values, not the form's.
                Utility.SaveFileSettingIF(ModuleIFCurrent);
                GetOldValueCount(oldCountValue);

                Mouse.OverrideCursor = null;
                MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                _logger.Error($"Error {ex.Message}");
            }

            //we must keep name when refresh data
            this.TxtCH1_name = ch1Name;
            // Restored on both paths, like CH1's name above.
            this.TxtCH2_name = ch2Name;
        }

        /// <summary>
        /// Parameter initialisation: RST resets the counter's parameters; the unit's files are reloaded
        /// at its next connect (XmlStaticData.ISerinumberRunRST).
        /// </summary>
        private void ParamInitForEjcounter(string param)
        {
            // Snapshot of the counts so they can be put back after the read-back.
            var oldCountValue = Utility.GetValueCount();
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // For counter "02" this sends "RST,0021". Only channel digit "1" is used.
                SendCommandToWriteDevice(string.Format("RST,0{0}1", EJCounterSelectedId));
                // The serial number is added only once, however often parameter initialisation
                // runs before the next connect.
                if (!XmlStaticData.ISerinumberRunRST.Contains(ModuleIFCurrent.ISerialNo))
                {
                    XmlStaticData.ISerinumberRunRST.Add(ModuleIFCurrent.ISerialNo);
                }

                // Reads the counter back so the form shows the values after RST.
                ReadDeviceSettingToForm();
                GetOldValueCount(oldCountValue);

                Mouse.OverrideCursor = null;
                MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                _logger.Error($"Error {ex.Message}");
            }
        }

        /// <summary>
        /// Origin initialisation of both channels of the counter (PEC).
        /// </summary>
        private void OriginInitOfEjcounter(string param)
        {
            // Two commands in one batch, e.g. "PEC,0021" and "PEC,0022" for counter "02", then a
            // channel read-back.
            SendCommandsAndRefreshChannels(string.Format("PEC,0{0}1", EJCounterSelectedId), string.Format("PEC,0{0}2", EJCounterSelectedId));
        }

        /// <summary>
        /// Reads the counter's settings back from the device into the form.
        /// </summary>
        private void GetDevice(string param)
        {
            // Snapshot of the counts so they can be put back after the read-back.
            var oldCountValue = Utility.GetValueCount();
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // No success message here, and the cursor is cleared in finally even when the read
                // throws.
                ReadDeviceSettingToForm();
                GetOldValueCount(oldCountValue);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error {ex.Message}");
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Loads the selected counter from the unit's saved settings file into the form; nothing is
        /// sent, Apply writes it.
        /// </summary>
        private void GetIFDeviceFromXmlFileByIfIdEjcId(string param)
        {
            try
            {
                // Reads the unit's saved copy by serial number. It is separate from the live
                // ModuleIFCurrent objects, so filling from it leaves the device and the live
                // counter as they are.
                ModuleIF moduleIFSetting = XMLHelper.Instance.GetIFDeviceFromXmlData(ModuleIFCurrent.ISerialNo, false);
                // The form now differs from the live counter values, so a following Apply writes
                // exactly the parameters where the file and the device disagree.
                FillFormFromEjcounter(Utility.GetEjcounterById(moduleIFSetting, EJCounterSelectedId));
            }
            catch (Exception ex)
            {
                _logger.Error($"Error {ex.Message}");
            }
        }

        /// <summary>
        /// Asks before overwriting a template of another name than the selected one.
        /// </summary>
        private static bool ConfirmOverwriteTemplate()
        {
            // Sets the button captions that MessageBoxManager applies to the next message box.
            MessageBoxManager.OK = "OK";
            MessageBoxManager.Cancel = "Cancel";
            MessageBoxManager.Register();
            MessageBoxResult messageBoxResult = MessageBox.Show(MessageBoxView.GetMessageOfKey("", "286_ConfirmDialog_03"), "", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            // Unregistered straight after the box closes, so later message boxes are unaffected.
            MessageBoxManager.Unregister();
            // Only OK confirms. Cancel, or closing the box, returns false.
            return messageBoxResult == MessageBoxResult.OK;
        }

        /// <summary>
        /// Saves the counter tab's parameters as a counter template named EjcounterName.
        /// </summary>
        private void SaveEjcounterTemplate(Window window)
        {
            try
            {
                // The trimmed name is written back, so the text box shows the exact name used for
                // the file.
                string name = EjcounterName == null ? null : EjcounterName.Trim();
                EjcounterName = name;
                XmlEJCounter xmlEJCounter = new XmlEJCounter();
                xmlEJCounter.Name = name;
                // Taken from the form, not the device, so unapplied changes are saved in the
                // template too.
                xmlEJCounter.parameterEJ = GetEjcounterParameterOnForm();

                // Asks only when the name already exists and is not the selected template's name.
                // With "A" selected, saving as "A" overwrites silently, while saving as an
                // existing "B" asks first.
                if (XmlStaticData.XmlEJCountersList.Any(t => t.Name == name)
                    && (XmlEJCounterSelectedTemplate == null || XmlEJCounterSelectedTemplate.Name != name)
                    && !ConfirmOverwriteTemplate())
                {
                    return;
                }

                // Runs after the overwrite question, so an invalid name is reported only after any
                // confirmation.
                var validateResult = XMLHelper.ValidateFileNameContainInvalidCharacters(name);
                if (!validateResult.IsValid)
                {
                    MessageBox.Show(validateResult.Message, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The file is named after the template name in the counter template folder.
                XMLHelper.Instance.WriteGenericDataToXml(xmlEJCounter, XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH, name);
                // The static list is reloaded from disk so other dialogs see the new template, and
                // the local list is rebuilt from it.
                XmlStaticData.XmlEJCountersList = XMLHelper.Instance.GetEJcouterTemplateListFromXmlData();
                XmlEJCountersTemplate = new ObservableCollection<XmlEJCounter>(XmlStaticData.XmlEJCountersList);
                // Goes through the setter. When the reloaded object differs from the selected one,
                // the form is refilled from the saved template.
                XmlEJCounterSelectedTemplate = XmlEJCountersTemplate.FirstOrDefault(t => t.Name == name);
                MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                _logger.Error("Error SaveEjcounterTemplate: " + ex.Message);
                MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveError"), "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// CH1 tab's save, always targeting CH1 fields and CH1's selected template.
        /// </summary>
        private void SaveCH1_Template(Window window)
        {
            SaveCHTemplate(true);
        }

        private void SaveCH2_Template(Window window)
        {
            SaveCHTemplate(false);
        }

        /// <summary>
        /// Saves a channel tab as a channel template named after the channel name.
        /// </summary>
        private void SaveCHTemplate(bool isCh1)
        {
            try
            {
                string name = isCh1 ? TxtCH1_name : TxtCH2_name;
                // The trimmed name is used for the template but not written back to the text box,
                // unlike the counter template name.
                name = name == null ? null : name.Trim();
                XmlCH xmlCH = new XmlCH();
                xmlCH.Name = name;
                // Throws when no peak mode is selected: the catch shows the save error.
                xmlCH.Peakmode = (isCh1 ? CmbCH1_PeakMode_selected : CmbCH2_PeakMode_selected).Key;
                // Each value is copied as the typed string. Only the preset is checked below.
                xmlCH.Preset = isCh1 ? TxtCH1_Preset_value : TxtCH2_Preset_value;
                xmlCH.S1 = isCh1 ? TxtCH1_S1_lower : TxtCH2_S1_lower;
                xmlCH.S2 = isCh1 ? TxtCH1_S2 : TxtCH2_S2;
                xmlCH.S3 = isCh1 ? TxtCH1_S3 : TxtCH2_S3;
                xmlCH.S4 = isCh1 ? TxtCH1_S4_upper : TxtCH2_S4_upper;

                // A preset that ValidatePreset rejects stops the save before any overwrite
                // question.
                if (!ValidatePreset(xmlCH.Preset, isCh1, false))
                {
                    return;
                }

                XmlCH selectedTemplate = isCh1 ? XmlCH1_SelectedTemplate : XmlCH2_SelectedTemplate;
                // Same overwrite rule as for counter templates, checked against the selected
                // template of the tab being saved.
                if (GetCHTemplateNameList(XmlStaticData.XmlCHesList).Contains(name)
                    && (selectedTemplate == null || selectedTemplate.Name != name)
                    && !ConfirmOverwriteTemplate())
                {
                    return;
                }

                // Checked last, so an invalid name is reported after any overwrite confirmation.
                var validateResult = XMLHelper.ValidateFileNameContainInvalidCharacters(name);
                if (!validateResult.IsValid)
                {
                    MessageBox.Show(validateResult.Message, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                XMLHelper.Instance.WriteGenericDataToXml(xmlCH, XmlConstant.FOLDER_CH_TEMPLATE_PATH, name);
                // Both tabs share the reloaded list, which replaces the list both template boxes
                // show.
                XmlStaticData.XmlCHesList = XMLHelper.Instance.GetCHTemplateListFromXmlData(false);
                XmlCHesTemplate = new ObservableCollection<XmlCH>(XmlStaticData.XmlCHesList);
                // Only the saving tab reselects the saved template. Its setter may then copy that
                // template back into the tab.
                if (isCh1)
                {
                    XmlCH1_SelectedTemplate = XmlCHesTemplate.FirstOrDefault(t => t.Name == name);
                }
                else
                {
                    XmlCH2_SelectedTemplate = XmlCHesTemplate.FirstOrDefault(t => t.Name == name);
                }
                MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                _logger.Error("Error SaveCHTemplate: " + ex.Message);
                MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveError"), "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes the channel's limits S1 to S4 that the tolerance judgement uses (SS1 to SS4), after
        /// ValidateByToleranceForSettingChanel accepted them.
        /// </summary>
        private void CHToleranceSettingApply(string chName)
        {
            // Unknown channel text sends nothing and shows nothing.
            string chId = GetChId(chName);
            if (chId == null)
            {
                return;
            }

            bool isCh1 = chName == CH1_NAME;
            // A temporary channel object that carries the typed limits to the validator. The
            // counter's own channel is not changed here.
            CH chSelected = new CH();
            chSelected.S1 = isCh1 ? TxtCH1_S1_lower : TxtCH2_S1_lower;
            chSelected.S2 = isCh1 ? TxtCH1_S2 : TxtCH2_S2;
            chSelected.S3 = isCh1 ? TxtCH1_S3 : TxtCH2_S3;
            chSelected.S4 = isCh1 ? TxtCH1_S4_upper : TxtCH2_S4_upper;
            // If validation fails, nothing is sent and no read-back happens.
            if (!ValidateByToleranceForSettingChanel(chSelected))
            {
                return;
            }

            List<string> commands = new List<string>();
            try
            {
                // Tolerance code and unit come from the form's selections, which may not yet be
                // applied to the device.
                string key = GetKey(Cmb_param_08_tolerance_jud_setting_selected);
                string unit = GetKey(Cmb_param_22_unit_selected);
                // For counter "02" on CH2 this gives "SS1,0022," followed by the converted limit.
                string format = "{0},0{1}{2},{3}";
                // Order is SS1, then SS2 and SS3 for "01" only, then SS4. Code "00" sends just SS1
                // and SS4, and any other code sends none.
                if (key == TOLERANCE_SELECTED_0 || key == TOLERANCE_SELECTED_1)
                {
                    commands.Add(string.Format(format, Utility.CommandKey.SS1, EJCounterSelectedId, chId, StringDataConverter.GetStringFromDouble(chSelected.S1, unit)));
                }
                if (key == TOLERANCE_SELECTED_1)
                {
                    commands.Add(string.Format(format, Utility.CommandKey.SS2, EJCounterSelectedId, chId, StringDataConverter.GetStringFromDouble(chSelected.S2, unit)));
                    commands.Add(string.Format(format, Utility.CommandKey.SS3, EJCounterSelectedId, chId, StringDataConverter.GetStringFromDouble(chSelected.S3, unit)));
                }
                if (key == TOLERANCE_SELECTED_0 || key == TOLERANCE_SELECTED_1)
                {
                    commands.Add(string.Format(format, Utility.CommandKey.SS4, EJCounterSelectedId, chId, StringDataConverter.GetStringFromDouble(chSelected.S4, unit)));
                }
            }
            catch (Exception ex)
            {
                // A conversion failure sends nothing: the commands built so far are dropped.
                _logger.Error("Error " + ex.Message);
                return;
            }

            // Sent as one batch, then both channels are read back and the names and counts
            // restored.
            SendCommandsAndRefreshChannels(commands.ToArray());
        }

        /// <summary>
        /// Shows the channel's ID on the counter's display (PDA).
        /// </summary>
        private void CHDisplayId(string chName)
        {
            string chId = GetChId(chName);
            if (chId != null)
            {
                // For counter "02" on CH1 this sends "PDA,0021".
                SendCommandsAndRefreshChannels(string.Format("PDA,0{0}{1}", EJCounterSelectedId, chId));
            }
        }

        /// <summary>
        /// Zero set of the channel (PZS).
        /// </summary>
        private void CHZeroSet(string chName)
        {
            string chId = GetChId(chName);
            if (chId != null)
            {
                // For counter "02" on CH2 this sends "PZS,0022", then reads the channels back.
                SendCommandsAndRefreshChannels(string.Format("PZS,0{0}{1}", EJCounterSelectedId, chId));
            }
        }

        /// <summary>
        /// Loads the channel's preset value into its count (PST).
        /// </summary>
        private void CHPresetExecution(string chName)
        {
            string chId = GetChId(chName);
            if (chId != null)
            {
                // Sends "PST" for the channel. The preset sent is the one already on the device,
                // not the typed value.
                SendCommandsAndRefreshChannels(string.Format("PST,0{0}{1}", EJCounterSelectedId, chId));
            }
        }

        private void CH1Apply(Window window)
        {
            // Passes the name as typed. CHApply trims it.
            CHApply(1, TxtCH1_name);
        }

        private void CH2Apply(Window window)
        {
            CHApply(2, TxtCH2_name);
        }

        /// <summary>
        /// Apply of a channel tab: gives the channel its typed name and saves the unit's settings
        /// file (the device values are written by the tab's own buttons).
        /// </summary>
        private void CHApply(int chId, string name)
        {
            try
            {
                // Uses the live counter object, so the name change goes into the settings file
                // saved just below.
                EJCounter ejCounter = Utility.GetEjcounterById(ModuleIFCurrent, EJCounterSelectedId);
                // First throws when the counter has no channel with this ID, and the catch only
                // logs.
                CH ch = ejCounter.ListCH.First(c => c.ID == chId);
                // Sets only the local channel object and the file. No device command is sent.
                ch.Name = name == null ? null : name.Trim();
                Utility.SaveFileSettingIF(ModuleIFCurrent);
                MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error {ex.Message}");
            }
        }

        /// <summary>
        /// Called when the window closes by any way (title bar, ObjectListData.HandleCloseCounterSettingDialog,
        /// CloseWindow): sends the closing WDA unless CloseWindow did, and resumes polling and charts.
        /// </summary>
        public void HandleWindowClosing()
        {
            try
            {
                // Sends the closing WDA only if CloseWindow has not already done so, which covers
                // closing by the title bar.
                if (isLedOn)
                {
                    // Cleared before the send, so a failed send is not retried by a later close
                    // path.
                    isLedOn = false;
                    SendCommandToWriteDevice(string.Format("WDA,0{0}1", EJCounterSelectedId));
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error {ex.Message}");
            }
            finally
            {
                // The unit resumed is the one selected now, which may differ from the unit paused
                // at opening.
                if (ModuleIFCurrent != null)
                {
                    lock (ModuleIFCurrent.waitHandle)
                    {
                        ModuleIFCurrent.waitHandle.Set();
                        View.SubWindows.Chart.dt.Start();
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
