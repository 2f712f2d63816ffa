using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Utilities;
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
        /// Key values stored in the tolerance judgement combobox.
        /// </summary>
        private const string TOLERANCE_SELECTED_0 = "00";
        private const string TOLERANCE_SELECTED_1 = "01";
        #endregion

        #region Cmb DisplayMode Selected
        /// <summary>
        /// Key values stored in the display mode combobox.
        /// </summary>
        private const string DISPLAY_MODE_SELECTED_5 = "05";
        private const string DISPLAY_MODE_SELECTED_6 = "06";
        private const string DISPLAY_MODE_SELECTED_7 = "07";
        #endregion

        #region CH1

        #region Top area
        private string _txtCH1_Id;
        private string _txtCH1_S4_upper;
        private string _txtCH1_S3;
        private string _txtCH1_S2;
        private string _txtCH1_S1_lower;
        private string _txtCH1_Preset_value;

        #region CboKeyValue
        private string _txtCH1_name = string.Empty;
        #endregion
        #endregion

        #region Middle area
        private ObservableCollection<CboKeyValue> _cmbCH1_peakMode;
        private CboKeyValue _cmbCH1_PeakMode_selected;
        #endregion

        #endregion

        #region CH2

        #region Top area
        private string _txtCH2_Id;
        private string _txtCH2_S4_upper;
        private string _txtCH2_S3;
        private string _txtCH2_S2;
        private string _txtCH2_S1_lower;
        private string _txtCH2_Preset_value;


        #region CboKeyValue
        private string _txtCH2_name = string.Empty;
        #endregion

        #endregion

        #region Middle area
        private ObservableCollection<CboKeyValue> _cmbCH2_peakMode;
        private CboKeyValue _cmbCH2_PeakMode_selected;
        #endregion

        #endregion

        /// <summary>
        /// Fixed channel labels, exposed read-only so the view can bind to them.
        /// </summary>
        private const string CH1_NAME = "CH1";
        public string CH1NAME { get; } = CH1_NAME;

        private const string CH2_NAME = "CH2";
        public string CH2NAME { get; } = CH2_NAME;

        /// <summary>
        /// Shared XML helper instance reused by this dialog.
        /// </summary>
        private readonly XMLHelper xmlHelper = XMLHelper.Instance;
        private bool isLedOn = false;

        private string arbitary_id = string.Empty;
        private string originDetect = string.Empty;
        private string _ejcounterName = string.Empty;

        [Obsolete]
        public CounterSettingViewModel(ModuleIF moduleIFCurrent, string ejCounterSelectedId,
            CH ch = null, bool isOnlyChSetting = false)
        {
            try
            {
                // In channel-only mode the module and counter are looked up from the channel's
                // IF/EJ ID, which replaces the passed-in module and counter ID. The tab index then
                // follows the counter: ID 1 selects index 1 and any other ID selects index 2.
                if (ch != null && isOnlyChSetting)
                {
                    CH ejCounter = null;
                    Utility.GetModuleIFandEjcounterByID_IFEJForChOfChanel(ch.ID_IFEJForCH, out moduleIFCurrent,
                        out ejCounterSelectedId, out ejCounter);

                    if (ejCounter != null)
                    {
                        if (ejCounter.ID == 1)
                        {
                            SelectedIndex = 1;
                        }
                        else
                        {
                            SelectedIndex = 2;
                        }
                    }
                }

                if (moduleIFCurrent != null)
                {
                    // Pausing the module's wait handle and stopping the chart timer under the same
                    // lock keeps chart polling off the device while the dialog is talking to it.
                    // CloseWindow resumes both under the same lock.
                    lock (moduleIFCurrent.waitHandle)
                    {
                        moduleIFCurrent.waitHandle.Reset();
                        View.SubWindows.Chart.dt.Stop();
                    }

                    ModuleIFCurrent = moduleIFCurrent;
                    EJCounterSelectedId = ejCounterSelectedId;
                    // Records the counter that was active when the dialog opened as the last
                    // applied one, so later apply logic has a starting point before anything is
                    // applied.
                    EJCounterSelectedIdLastApply = EJCounterSelectedId;

                    _eJCountersSettingList = new ObservableCollection<EJCounter>();
                    _xmlCHesSetting = new ObservableCollection<XmlCH>();
                    _xmlCHArithmeticsSetting = new ObservableCollection<XmlCHArithmetic>();

                    _xmlEJCountersTemplate = new ObservableCollection<XmlEJCounter>();
                    _xmlCHesTemplate = new ObservableCollection<XmlCH>();
                    _xmlCHArithmeticsTemplate = new ObservableCollection<XmlCHArithmetic>();

                    // The templates are copied item by item into new collections, so adding to or
                    // removing from the dialog's lists leaves the static XML lists unchanged.
                    XmlStaticData.XmlEJCountersList.ForEach(item =>
                    {
                        _xmlEJCountersTemplate.Add(item);
                    });

                    XmlStaticData.XmlCHesList.ForEach(item => _xmlCHesTemplate.Add(item));

                    XmlStaticData.XmlCHArithmeticsList.ForEach(item => _xmlCHArithmeticsTemplate.Add(item));

                    // The combobox sources are filled first because the tolerance enable logic and
                    // the device data load select entries from them.
                    GetInitDefaultComboboxs();
                    HandleEnableByToleranceJudSettingForCH();

                    //Get List Module IF connecting
                    GetIfDevicesConnecting();

                    // Default get from previous applied
                    GetIFSelectedDeviceData();
                    InitCommandEjcounter();
                    InitCommandCH();

                    GetForVisbleOrHidenEjcounterControls();

                    // Sends the same write command when the dialog opens and when it closes. The
                    // counter ID is placed between "0" and "1", e.g. ID "3" gives "WDA,031".
                    // isLedOn records that this opening command was sent.
                    if (ModuleIFCurrent != null)
                    {
                        //WDA,S+MD,<R/W>
                        string command = "WDA,0{0}1";
                        command = string.Format(command, EJCounterSelectedId);

                        SendCommandToWriteDevice(command);
                    }

                    isLedOn = true;
                }
                else
                {
                    InitCommandEjcounter();
                    InitCommandCH();
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error {ex.Message}");
            }
        }

        #endregion

        #region Private/ Properties

        #region Properties BaseClass

        private int selectedIndex;
        #endregion

        #region Ejcounter
        public ICommand SyveDexlyCommand { get; set; }
        public ICommand ParamInitCommand { get; set; }
        public ICommand OriginInitCommand { get; set; }
        public ICommand GetDeviceSettingCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand SaveEjcounterTemplateCommand { get; set; }
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand GetIFFileSettingCommand { get; set; }

        #region CH1

        #region Top area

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
        private Brush _brushObjBackgroundColorCH1S1 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH1S2 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH1S3 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH1S4 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH1PresetValue = (Brush)new BrushConverter().ConvertFromString("White");
        #endregion

        #region Peak

        public ICommand CH1PeakApplyCommand { get; set; }
        public ICommand CH1PeakClearCommand { get; set; }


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


        public CboKeyValue CmbCH1_PeakMode_selected
        {
            get
            {
                return this._cmbCH1_PeakMode_selected;
            }
            set
            {
                // Replaces the selection only when the key actually changes, so a new object with
                // the same key raises no notification. Null is accepted only while nothing is
                // selected yet, so after the first value a null assignment is ignored.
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
                    this._cmbCH1_PeakMode_selected = value;
                    this.OnPropertyChanged("CmbCH1_PeakMode_selected");
                }
            }
        }

        #endregion

        #endregion

        #region CH2

        #region Top area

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
        private Brush _brushObjBackgroundColorCH2S1 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH2S2 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH2S3 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH2S4 = (Brush)new BrushConverter().ConvertFromString("White");
        private Brush _brushObjBackgroundColorCH2PresetValue = (Brush)new BrushConverter().ConvertFromString("White");
        #endregion

        #region Peak

        public ICommand CH2PeakApplyCommand { get; set; }
        public ICommand CH2PeakClearCommand { get; set; }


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


        public CboKeyValue CmbCH2_PeakMode_selected
        {
            get
            {
                return this._cmbCH2_PeakMode_selected;
            }
            set
            {
                // Same rule as for CH1: only a changed key replaces the selection, and null is
                // accepted only while the current selection is null.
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

        private ModuleIF ModuleIFCurrent { get; set; }
        private string EJCounterSelectedId { get; set; }
        private string EJCounterSelectedIdLastApply { get; set; }
        private string _ejSelectedId { get; set; }
        private string _iFSeriNoSelectedId { get; set; }
        /// <summary>
        /// Shows or hides the inch resolution combobox, raising the notification even when the
        /// value does not change.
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
        /// <summary>
        /// Shows or hides the millimetre resolution combobox, raising the notification even when
        /// the value does not change.
        /// </summary>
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
        private ObservableCollection<XmlEJCounter> _xmlEJCountersTemplate;
        private ObservableCollection<XmlCH> _xmlCHesTemplate;
        private ObservableCollection<XmlCHArithmetic> _xmlCHArithmeticsTemplate;
        private XmlEJCounter _xmlEJCounterSelectedTemplate;
        private XmlCH _xmlCH1_SelectedTemplate;
        private XmlCH _xmlCH2_SelectedTemplate;
        private XmlCHArithmetic _xmlCHArithmeticSelectedTemplate;

        public bool _isVisibleBtnUseSetting = true;
        public bool _isVisibleBtnOriginInit = true;
        #endregion

        #region Init commands

        [Obsolete]
        private void InitCommandEjcounter()
        {
            // Every command here is always executable. Window-typed commands receive the dialog
            // window so the handler can close it.
            SaveEjcounterTemplateCommand = new RelayCommand<Window>(p => true, SaveEjcounterTemplate);
            ParamInitCommand = new RelayCommand<string>(p => true, ParamInitForEjcounter);
            OriginInitCommand = new RelayCommand<string>(p => true, OriginInitOfEjcounter);
            GetDeviceSettingCommand = new RelayCommand<string>(p => true, GetDevice);
            SyveDexlyCommand = new RelayCommand<Window>(p => true, SyveDexly);
            GetIFFileSettingCommand = new RelayCommand<string>(p => true, GetIFDeviceFromXmlFileByIfIdEjcId);
            CloseCommand = new RelayCommand<Window>(p => true, CloseWindow);
        }

        private void CloseWindow(Window window)
        {
            // Runs only once, after a successful opening signal. Clearing the flag first stops a
            // second close from sending the command again.
            if (isLedOn)
            {
                try
                {
                    isLedOn = false;
                    string command = "WDA,0{0}1";
                    command = string.Format(command, EJCounterSelectedId);

                    SendCommandToWriteDevice(command);
                    window.Close();
                    Dispose();
                }
                catch (Exception ex)
                {
                    _logger.Error($"Error {ex.Message}");
                }
                finally
                {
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
        }

        /// <summary>
        /// The CH1 and CH2 commands call the same handlers. The string command parameter is what
        /// tells the handler which channel to act on.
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

        #endregion

        #region Handle for Views

        #region IF Combobox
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
        public ModuleIF ModuleIFSelected
        {
            get
            {
                return this._moduleIFSelected;
            }
            set
            {
                // Changing the selected module also switches the module the commands target, and
                // reloads its counter list.
                if (this._moduleIFSelected != value)
                {
                    this._moduleIFSelected = value;
                    this.OnPropertyChanged("ModuleIFSelected");
                    this.ModuleIFCurrent = ModuleIFSelected;
                    GetEjcounterListOfIFConnecting();
                }
            }
        }
        #endregion


        #region EJCounter

        private ObservableCollection<EJCounter> _eJCountersSettingList;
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

        public EJCounter EJCounterSelectedSetting
        {
            get
            {
                return this._eJCounterSelectedSetting;
            }
            set
            {
                // Selecting null only raises the change notification and leaves the selected ID,
                // channel IDs and loaded data as they were.
                if (this._eJCounterSelectedSetting != value)
                {
                    this._eJCounterSelectedSetting = value;
                    this.OnPropertyChanged("EJCounterSelectedSetting");
                    if (this._eJCounterSelectedSetting != null)
                    {
                        EJCounterSelectedId = this._eJCounterSelectedSetting.EJCounterID;

                        // Builds the channel ID prefix by joining the module ID, the counter ID
                        // and "1", then dropping the last character again. Both channel IDs share
                        // this prefix and differ only in the final digit, e.g. module "A01" and
                        // counter "2" give prefix "A012", CH1 "A0121" and CH2 "A0122".
                        var baseId = ModuleIFCurrent.IFModuleID + EJCounterSelectedId + 1.ToString();
                        baseId = baseId.Substring(0, baseId.Length - 1);

                        TxtCH1_Id = baseId + 1;
                        TxtCH2_Id = baseId + 2;

                        // The message text for this key is cut after its first two characters, and
                        // the rest is appended to the counter's text as the display value of the
                        // first ID entry.
                        string str = MessageBoxView.GetMessageOfKey(string.Empty, "119_CounterSettingDialog_4549");
                        str = str.Substring(2);

                        int numberOfEjcounterId = 0;
                        int.TryParse(this._eJCounterSelectedSetting.EJCounterID, out numberOfEjcounterId);

                        int numberOfEjcounterId_Old = 0;
                        int.TryParse(this._eJCounterSelectedSetting.EJCounterID_Old, out numberOfEjcounterId_Old);

                        // Counter IDs that parse below 50, including any ID that fails to parse
                        // and so counts as 0, overwrite the first entry of the ID list in place.
                        // Higher IDs only select an existing entry with a matching key, and leave
                        // the selection unchanged if none matches.
                        if (numberOfEjcounterId < 50)
                        {
                            Cmb_param_19_arbitary_id[0].Key = this._eJCounterSelectedSetting.EJCounterID;
                            Cmb_param_19_arbitary_id[0].Value = this._eJCounterSelectedSetting + str;
                        }
                        else
                        {
                            for (int i = 0; i < Cmb_param_19_arbitary_id.Count; i++)
                            {
                                if (Cmb_param_19_arbitary_id[i].Key == this._eJCounterSelectedSetting.EJCounterID)
                                {
                                    Cmb_param_19_arbitary_id_selected = Cmb_param_19_arbitary_id[i];
                                }
                            }
                        }

                        // Reloads the settings for the newly chosen counter before recomputing
                        // which controls are visible. The visibility step reads the freshly loaded
                        // values, so this order matters.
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
    }
}
