/*
 * Backs the counter template dialog: it lists the templates held in XmlStaticData, loads a chosen
 * one into the parameter combo boxes, and saves the form back as a template. Setup runs in a fixed
 * order: option lists and first-entry defaults, then commands, then the preselection by name,
 * which refills every selection through GetSelectedByKey. The unit selection decides which of the
 * two resolution lists is shown and which one is read and written. Saving builds the template from
 * the form, asks before taking a name another template already uses, validates it as a file name,
 * writes it, rereads the static list and re-sorts the dialog's own list.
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
    /// Dialog view model for editing one counter template (the parameters of tab 0 of the counter
    /// dialog), which is saved as an XML file named after the template.
    /// </summary>
    public class CounterSettingTemplateViewModel : BaseViewModel
    {
        /// <summary>
        /// Keys of the unit list. Only UNIT_MM shows the mm list and only UNIT_IN the inch list, so
        /// any other key hides both, while GetEjcounterOnForm saves the mm picks for every key
        /// except UNIT_IN.
        /// </summary>
        private const string UNIT_MM = "00";
        private const string UNIT_IN = "01";

        /// <summary>
        /// Starts empty, not null; it is trimmed by GetEjcounterOnForm before saving.
        /// </summary>
        private string _txtEjcounterTemplateName = string.Empty;
        /// <summary>
        /// The dialog's own list of templates, replaced by a new name-sorted collection after each
        /// save.
        /// </summary>
        private ObservableCollection<XmlEJCounter> _xmlEJCountersTemplate;
        private XmlEJCounter _xmlEJCounterSelectedTemplate;
        /// <summary>
        /// Shared XMLHelper instance used for the write and the reread when saving.
        /// </summary>
        private XMLHelper _xmlHelper = XMLHelper.Instance;
        /// <summary>
        /// The mm list shows until the unit is known; GetComboboxSelectedDefault then sets both
        /// flags from the default unit.
        /// </summary>
        private bool _isVisibleCmbResolutionMM = true;
        private bool _isVisibleCmbResolutionIN;

        #region Params cbo
        /// <summary>
        /// Option lists from DropdownListDataHelper; resolution has an mm list and an inch list,
        /// each serving both the A and the B selection.
        /// </summary>
        private ObservableCollection<CboKeyValue> _cmb_param_03_display_mode;
        private ObservableCollection<CboKeyValue> _cmb_param_04_resolution_MM_parameters;
        private ObservableCollection<CboKeyValue> _cmb_param_04_resolution_IN_parameters;
        private ObservableCollection<CboKeyValue> _cmb_param_05_detect_function;
        private ObservableCollection<CboKeyValue> _cmb_param_06_count_direction_A_parameters;
        private ObservableCollection<CboKeyValue> _cmb_param_06_count_direction_B_parameters;
        private ObservableCollection<CboKeyValue> _cmb_param_07_origin_direction_A_parameters;
        private ObservableCollection<CboKeyValue> _cmb_param_07_origin_direction_B_parameters;
        private ObservableCollection<CboKeyValue> _cmb_param_08_tolerance_jud_setting;
        private ObservableCollection<CboKeyValue> _cmb_param_09_display_at_start;
        private ObservableCollection<CboKeyValue> _cmb_param_10_err_all_go;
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
        /// Current pick in each list. Resolution keeps separate A and B picks for mm and for inch,
        /// so changing the unit leaves the other unit's picks as they were.
        /// </summary>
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
        private CboKeyValue _cmb_param_09_display_at_start_selected;
        private CboKeyValue _cmb_param_10_err_all_go_selected;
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

        /// <summary>
        /// name is the template to preselect; null, or a name that matches no template, leaves
        /// every list on its first entry.
        /// </summary>
        public CounterSettingTemplateViewModel(string name)
        {
            try
            {
                // Pauses the USB module threads and the chart timer while the dialog is open;
                // CloseWindow (or closing the window) resumes them.
                foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    mIF.waitHandle.Reset();
                }
                Chart.dt.Stop();
                // A null static list leaves the dialog with an empty template list.
                _xmlEJCountersTemplate = new ObservableCollection<XmlEJCounter>();
                if (XmlStaticData.XmlEJCountersList != null)
                {
                    XmlStaticData.XmlEJCountersList.ForEach(item => { _xmlEJCountersTemplate.Add(item); });
                }
                // The lists must be loaded before a template is selected, because selecting one
                // looks up its parameters in them.
                GetInitDefaultComboboxs();
                InitCommandEjcounter();
                GetInitTemplateSelected(name);
            }
            catch (Exception e)
            {
                // A failure anywhere in setup is logged and the pause made at the top of the
                // constructor is undone here.
                _logger.Error("CounterSettingTemplateViewModel " + e.Message);
                foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    mIF.waitHandle.Set();
                }
                Chart.dt.Start();
            }
        }

        #region Command
        public ICommand SaveEjcounterTemplateCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        private void InitCommandEjcounter()
        {
            // CanExecute always returns true; validation happens inside SaveEjcounterTemplate.
            SaveEjcounterTemplateCommand = new RelayCommand<Window>((p) => { return true; }, (p) => SaveEjcounterTemplate(p));
            CloseCommand = new RelayCommand<Window>((p) => { return true; }, (p) => CloseWindow(p));
        }

        private void CloseWindow(Window window)
        {
            try
            {
                // Close runs before Dispose; a throw from Close skips Dispose and is only logged.
                window.Close();
                Dispose();
            }
            catch (Exception e)
            {
                _logger.Error("Error " + e.Message);
            }
            finally
            {
                // Being in finally, the module threads and the chart timer are resumed even when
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

        public ObservableCollection<XmlEJCounter> XmlEJCountersTemplate
        {
            get { return _xmlEJCountersTemplate; }
            // Replacing the collection notifies the view, which is how the re-sorted list from a
            // save reaches it.
            set { if (_xmlEJCountersTemplate != value) { _xmlEJCountersTemplate = value; OnPropertyChanged("XmlEJCountersTemplate"); } }
        }

        public XmlEJCounter XmlEJCounterSelectedTemplate
        {
            get { return _xmlEJCounterSelectedTemplate; }
            set
            {
                // Assigning the template that is already selected does nothing: no notification
                // and no refill of the form.
                if (_xmlEJCounterSelectedTemplate != value)
                {
                    _xmlEJCounterSelectedTemplate = value;
                    OnPropertyChanged("XmlEJCounterSelectedTemplate");
                    // Choosing a template copies its name and parameters into the form.
                    RefreshEjcounterAfterSelectTheTemplate();
                }
            }
        }

        public string TxtEjcounterTemplateName
        {
            get { return _txtEjcounterTemplateName; }
            set { if (_txtEjcounterTemplateName != value) { _txtEjcounterTemplateName = value; OnPropertyChanged("TxtEjcounterTemplateName"); } }
        }

        /// <summary>
        /// This setter and the one below notify on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsVisibleCmbResolutionMM
        {
            get { return _isVisibleCmbResolutionMM; }
            set { _isVisibleCmbResolutionMM = value; OnPropertyChanged("IsVisibleCmbResolutionMM"); }
        }

        public bool IsVisibleCmbResolutionIN
        {
            get { return _isVisibleCmbResolutionIN; }
            set { _isVisibleCmbResolutionIN = value; OnPropertyChanged("IsVisibleCmbResolutionIN"); }
        }

        /// <summary>
        /// The option lists have no setters; they are fixed once GetInitDefaultComboboxs has run.
        /// </summary>
        public ObservableCollection<CboKeyValue> Cmb_param_03_display_mode { get { return _cmb_param_03_display_mode; } }
        public ObservableCollection<CboKeyValue> Cmb_param_04_resolution_MM_Parameters { get { return _cmb_param_04_resolution_MM_parameters; } }
        public ObservableCollection<CboKeyValue> Cmb_param_04_resolution_IN_Parameters { get { return _cmb_param_04_resolution_IN_parameters; } }
        public ObservableCollection<CboKeyValue> Cmb_param_05_detect_function { get { return _cmb_param_05_detect_function; } }
        public ObservableCollection<CboKeyValue> Cmb_param_06_count_direction_A_Parameters { get { return _cmb_param_06_count_direction_A_parameters; } }
        public ObservableCollection<CboKeyValue> Cmb_param_06_count_direction_B_Parameters { get { return _cmb_param_06_count_direction_B_parameters; } }
        public ObservableCollection<CboKeyValue> Cmb_param_07_origin_direction_A_Parameters { get { return _cmb_param_07_origin_direction_A_parameters; } }
        public ObservableCollection<CboKeyValue> Cmb_param_07_origin_direction_B_Parameters { get { return _cmb_param_07_origin_direction_B_parameters; } }
        public ObservableCollection<CboKeyValue> Cmb_param_08_tolerance_jud_setting { get { return _cmb_param_08_tolerance_jud_setting; } }
        public ObservableCollection<CboKeyValue> Cmb_param_09_display_at_start { get { return _cmb_param_09_display_at_start; } }
        public ObservableCollection<CboKeyValue> Cmb_param_10_err_all_go { get { return _cmb_param_10_err_all_go; } }
        public ObservableCollection<CboKeyValue> Cmb_param_11_CH_coupling_selection { get { return _cmb_param_11_CH_coupling_selection; } }
        public ObservableCollection<CboKeyValue> Cmb_param_12_origin_redetection { get { return _cmb_param_12_origin_redetection; } }
        public ObservableCollection<CboKeyValue> Cmb_param_13_Preset_IO { get { return _cmb_param_13_preset_IO; } }
        public ObservableCollection<CboKeyValue> Cmb_param_14_ch_affected_clear { get { return _cmb_param_14_ch_affected_clear; } }
        public ObservableCollection<CboKeyValue> Cmb_param_15_peak_value_preset { get { return _cmb_param_15_peak_value_preset; } }
        public ObservableCollection<CboKeyValue> Cmb_param_16_smooting { get { return _cmb_param_16_smooting; } }
        public ObservableCollection<CboKeyValue> Cmb_param_17_speed_sample { get { return _cmb_param_17_speed_sample; } }
        public ObservableCollection<CboKeyValue> Cmb_param_18_hide_lowest_order { get { return _cmb_param_18_hide_lowest_order; } }
        public ObservableCollection<CboKeyValue> Cmb_param_19_arbitary_id { get { return _cmb_param_19_arbitary_id; } }
        public ObservableCollection<CboKeyValue> Cmb_param_20_power_save { get { return _cmb_param_20_power_save; } }
        public ObservableCollection<CboKeyValue> Cmb_param_22_unit { get { return _cmb_param_22_unit; } }

        /// <summary>
        /// Like every selection setter here, it notifies on each assignment without comparing, so
        /// refilling from a template always raises the change.
        /// </summary>
        public CboKeyValue Cmb_param_03_display_mode_selected
        {
            get { return _cmb_param_03_display_mode_selected; }
            set { _cmb_param_03_display_mode_selected = value; OnPropertyChanged("Cmb_param_03_display_mode_selected"); }
        }
        public CboKeyValue Cmb_param_04_resolution_A_parameters_selected_MM
        {
            get { return _cmb_param_04_resolution_A_parameters_selected_MM; }
            set { _cmb_param_04_resolution_A_parameters_selected_MM = value; OnPropertyChanged("Cmb_param_04_resolution_A_parameters_selected_MM"); }
        }
        public CboKeyValue Cmb_param_04_resolution_B_parameters_selected_MM
        {
            get { return _cmb_param_04_resolution_B_parameters_selected_MM; }
            set { _cmb_param_04_resolution_B_parameters_selected_MM = value; OnPropertyChanged("Cmb_param_04_resolution_B_parameters_selected_MM"); }
        }
        public CboKeyValue Cmb_param_04_resolution_A_parameters_selected_IN
        {
            get { return _cmb_param_04_resolution_A_parameters_selected_IN; }
            set { _cmb_param_04_resolution_A_parameters_selected_IN = value; OnPropertyChanged("Cmb_param_04_resolution_A_parameters_selected_IN"); }
        }
        public CboKeyValue Cmb_param_04_resolution_B_parameters_selected_IN
        {
            get { return _cmb_param_04_resolution_B_parameters_selected_IN; }
            set { _cmb_param_04_resolution_B_parameters_selected_IN = value; OnPropertyChanged("Cmb_param_04_resolution_B_parameters_selected_IN"); }
        }
        public CboKeyValue Cmb_param_05_detect_function_selected
        {
            get { return _cmb_param_05_detect_function_selected; }
            set { _cmb_param_05_detect_function_selected = value; OnPropertyChanged("Cmb_param_05_detect_function_selected"); }
        }
        public CboKeyValue Cmb_param_06_count_direction_A_parameters_selected
        {
            get { return _cmb_param_06_count_direction_A_parameters_selected; }
            set { _cmb_param_06_count_direction_A_parameters_selected = value; OnPropertyChanged("Cmb_param_06_count_direction_A_parameters_selected"); }
        }
        public CboKeyValue Cmb_param_06_count_direction_B_parameters_selected
        {
            get { return _cmb_param_06_count_direction_B_parameters_selected; }
            set { _cmb_param_06_count_direction_B_parameters_selected = value; OnPropertyChanged("Cmb_param_06_count_direction_B_parameters_selected"); }
        }
        public CboKeyValue Cmb_param_07_origin_direction_A_parameters_selected
        {
            get { return _cmb_param_07_origin_direction_A_parameters_selected; }
            set { _cmb_param_07_origin_direction_A_parameters_selected = value; OnPropertyChanged("Cmb_param_07_origin_direction_A_parameters_selected"); }
        }
        public CboKeyValue Cmb_param_07_origin_direction_B_parameters_selected
        {
            get { return _cmb_param_07_origin_direction_B_parameters_selected; }
            set { _cmb_param_07_origin_direction_B_parameters_selected = value; OnPropertyChanged("Cmb_param_07_origin_direction_B_parameters_selected"); }
        }
        public CboKeyValue Cmb_param_08_tolerance_jud_setting_selected
        {
            get { return _cmb_param_08_tolerance_jud_setting_selected; }
            set { _cmb_param_08_tolerance_jud_setting_selected = value; OnPropertyChanged("Cmb_param_08_tolerance_jud_setting_selected"); }
        }
        public CboKeyValue Cmb_param_09_display_at_start_selected
        {
            get { return _cmb_param_09_display_at_start_selected; }
            set { _cmb_param_09_display_at_start_selected = value; OnPropertyChanged("Cmb_param_09_display_at_start_selected"); }
        }
        public CboKeyValue Cmb_param_10_err_all_go_selected
        {
            get { return _cmb_param_10_err_all_go_selected; }
            set { _cmb_param_10_err_all_go_selected = value; OnPropertyChanged("Cmb_param_10_err_all_go_selected"); }
        }
        public CboKeyValue Cmb_param_11_CH_coupling_selection_selected
        {
            get { return _cmb_param_11_CH_coupling_selection_selected; }
            set { _cmb_param_11_CH_coupling_selection_selected = value; OnPropertyChanged("Cmb_param_11_CH_coupling_selection_selected"); }
        }
        public CboKeyValue Cmb_param_12_origin_redetection_selected
        {
            get { return _cmb_param_12_origin_redetection_selected; }
            set { _cmb_param_12_origin_redetection_selected = value; OnPropertyChanged("Cmb_param_12_origin_redetection_selected"); }
        }
        public CboKeyValue Cmb_param_13_Preset_IO_selected
        {
            get { return _cmb_param_13_preset_IO_selected; }
            set { _cmb_param_13_preset_IO_selected = value; OnPropertyChanged("Cmb_param_13_Preset_IO_selected"); }
        }
        public CboKeyValue Cmb_param_14_ch_affected_clear_selected
        {
            get { return _cmb_param_14_ch_affected_clear_selected; }
            set { _cmb_param_14_ch_affected_clear_selected = value; OnPropertyChanged("Cmb_param_14_ch_affected_clear_selected"); }
        }
        public CboKeyValue Cmb_param_15_peak_value_preset_selected
        {
            get { return _cmb_param_15_peak_value_preset_selected; }
            set { _cmb_param_15_peak_value_preset_selected = value; OnPropertyChanged("Cmb_param_15_peak_value_preset_selected"); }
        }
        public CboKeyValue Cmb_param_16_smooting_selected
        {
            get { return _cmb_param_16_smooting_selected; }
            set { _cmb_param_16_smooting_selected = value; OnPropertyChanged("Cmb_param_16_smooting_selected"); }
        }
        public CboKeyValue Cmb_param_17_speed_sample_selected
        {
            get { return _cmb_param_17_speed_sample_selected; }
            set { _cmb_param_17_speed_sample_selected = value; OnPropertyChanged("Cmb_param_17_speed_sample_selected"); }
        }
        public CboKeyValue Cmb_param_18_hide_lowest_order_selected
        {
            get { return _cmb_param_18_hide_lowest_order_selected; }
            set { _cmb_param_18_hide_lowest_order_selected = value; OnPropertyChanged("Cmb_param_18_hide_lowest_order_selected"); }
        }
        public CboKeyValue Cmb_param_19_arbitary_id_selected
        {
            get { return _cmb_param_19_arbitary_id_selected; }
            set { _cmb_param_19_arbitary_id_selected = value; OnPropertyChanged("Cmb_param_19_arbitary_id_selected"); }
        }
        public CboKeyValue Cmb_param_20_power_save_selected
        {
            get { return _cmb_param_20_power_save_selected; }
            set { _cmb_param_20_power_save_selected = value; OnPropertyChanged("Cmb_param_20_power_save_selected"); }
        }
        public CboKeyValue Cmb_param_22_unit_selected
        {
            get { return _cmb_param_22_unit_selected; }
            set
            {
                // A null unit hides both resolution lists, since neither key test can pass.
                _cmb_param_22_unit_selected = value;
                OnPropertyChanged("Cmb_param_22_unit_selected");
                // The resolution list shown follows the unit.
                GetForVisbleOrHidenResolution();
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// Takes the lists of DropdownListDataHelper (the template twins for resolution and
        /// arbitrary ID) and selects the first entry of each.
        /// </summary>
        private void GetInitDefaultComboboxs()
        {
            _cmb_param_03_display_mode = DropdownListDataHelper.Cmb_param_03_display_mode;
            _cmb_param_04_resolution_MM_parameters = DropdownListDataHelper.Cmb_param_04_resolution_MM_Parameters_Template;
            _cmb_param_04_resolution_IN_parameters = DropdownListDataHelper.Cmb_param_04_resolution_IN_Parameters_Template;
            _cmb_param_05_detect_function = DropdownListDataHelper.Cmb_param_05_detect_function;
            _cmb_param_06_count_direction_A_parameters = DropdownListDataHelper.Cmb_param_06_count_direction_A_Parameters;
            _cmb_param_06_count_direction_B_parameters = DropdownListDataHelper.Cmb_param_06_count_direction_B_Parameters;
            _cmb_param_07_origin_direction_A_parameters = DropdownListDataHelper.Cmb_param_07_origin_direction_A_Parameters;
            _cmb_param_07_origin_direction_B_parameters = DropdownListDataHelper.Cmb_param_07_origin_direction_B_Parameters;
            _cmb_param_08_tolerance_jud_setting = DropdownListDataHelper.Cmb_param_08_tolerance_jud_setting;
            _cmb_param_09_display_at_start = DropdownListDataHelper.Cmb_param_09_display_at_start;
            _cmb_param_10_err_all_go = DropdownListDataHelper.Cmb_param_10_err_all_go;
            _cmb_param_11_CH_coupling_selection = DropdownListDataHelper.Cmb_param_11_CH_coupling_selection;
            _cmb_param_12_origin_redetection = DropdownListDataHelper.Cmb_param_12_origin_redetection;
            _cmb_param_13_preset_IO = DropdownListDataHelper.Cmb_param_13_Preset_IO;
            _cmb_param_14_ch_affected_clear = DropdownListDataHelper.Cmb_param_14_ch_affected_clear;
            _cmb_param_15_peak_value_preset = DropdownListDataHelper.Cmb_param_15_peak_value_preset;
            _cmb_param_16_smooting = DropdownListDataHelper.Cmb_param_16_smooting;
            _cmb_param_17_speed_sample = DropdownListDataHelper.Cmb_param_17_speed_sample;
            _cmb_param_18_hide_lowest_order = DropdownListDataHelper.Cmb_param_18_hide_lowest_order;
            _cmb_param_19_arbitary_id = DropdownListDataHelper.Cmb_param_19_arbitary_id_template;
            _cmb_param_20_power_save = DropdownListDataHelper.Cmb_param_20_power_save;
            _cmb_param_22_unit = DropdownListDataHelper.Cmb_param_22_unit;
            GetComboboxSelectedDefault();
        }

        /// <summary>
        /// Called once from GetInitDefaultComboboxs; every list must already be assigned, since
        /// each default reads the first entry of its list.
        /// </summary>
        private void GetComboboxSelectedDefault()
        {
            // Writes the fields directly, with no change notification, because this runs in the
            // constructor before any binding.
            _cmb_param_03_display_mode_selected = _cmb_param_03_display_mode.FirstOrDefault();
            // A and B start on the same first entry of one list, for mm and for inch alike.
            _cmb_param_04_resolution_A_parameters_selected_MM = _cmb_param_04_resolution_MM_parameters.FirstOrDefault();
            _cmb_param_04_resolution_B_parameters_selected_MM = _cmb_param_04_resolution_MM_parameters.FirstOrDefault();
            _cmb_param_04_resolution_A_parameters_selected_IN = _cmb_param_04_resolution_IN_parameters.FirstOrDefault();
            _cmb_param_04_resolution_B_parameters_selected_IN = _cmb_param_04_resolution_IN_parameters.FirstOrDefault();
            _cmb_param_05_detect_function_selected = _cmb_param_05_detect_function.FirstOrDefault();
            _cmb_param_06_count_direction_A_parameters_selected = _cmb_param_06_count_direction_A_parameters.FirstOrDefault();
            _cmb_param_06_count_direction_B_parameters_selected = _cmb_param_06_count_direction_B_parameters.FirstOrDefault();
            _cmb_param_07_origin_direction_A_parameters_selected = _cmb_param_07_origin_direction_A_parameters.FirstOrDefault();
            _cmb_param_07_origin_direction_B_parameters_selected = _cmb_param_07_origin_direction_B_parameters.FirstOrDefault();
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
            _cmb_param_22_unit_selected = _cmb_param_22_unit.FirstOrDefault();
            // Needed here because the unit field was written directly above, which skips the
            // setter's own call to this method.
            GetForVisbleOrHidenResolution();
        }

        /// <summary>
        /// Shows the mm resolution list for unit "00" and the inch list for unit "01".
        /// </summary>
        private void GetForVisbleOrHidenResolution()
        {
            // With unit key "01", MM is false and IN is true; with a null unit or a key that is
            // neither constant, both are false and no resolution list shows.
            IsVisibleCmbResolutionMM = Cmb_param_22_unit_selected != null && Cmb_param_22_unit_selected.Key == UNIT_MM;
            IsVisibleCmbResolutionIN = Cmb_param_22_unit_selected != null && Cmb_param_22_unit_selected.Key == UNIT_IN;
        }

        /// <summary>
        /// Gives the entry of the list whose key is the saved parameter; a key that matches no
        /// entry leaves the current selection as it is.
        /// </summary>
        private CboKeyValue GetSelectedByKey(ObservableCollection<CboKeyValue> list, string key, CboKeyValue selected)
        {
            // If no entry has the key, selected comes back unchanged. The comparison is ordinal
            // string equality, so case and spaces must match exactly, and a null key matches only
            // an entry whose key is null.
            return list.FirstOrDefault(item => item.Key == key) ?? selected;
        }

        /// <summary>
        /// Called from the template setter each time a different template, or null, is chosen.
        /// </summary>
        private void RefreshEjcounterAfterSelectTheTemplate()
        {
            // A null selection, such as the one set after saving a new template, leaves the form
            // as it is.
            if (XmlEJCounterSelectedTemplate != null)
            {
                // The name is copied before the parameter check, so a template without parameters
                // changes only the name.
                TxtEjcounterTemplateName = XmlEJCounterSelectedTemplate.Name;
                var param = XmlEJCounterSelectedTemplate.parameterEJ;
                if (param == null)
                {
                    return;
                }
                Cmb_param_03_display_mode_selected = GetSelectedByKey(Cmb_param_03_display_mode, param.Param_03, Cmb_param_03_display_mode_selected);
                // The unit is applied before resolution because the branch below reads it; its
                // setter also switches which resolution list is shown.
                Cmb_param_22_unit_selected = GetSelectedByKey(Cmb_param_22_unit, param.Param_22, Cmb_param_22_unit_selected);
                // Param_04 holds a code of the mm or the inch list, depending on the unit.
                if (Cmb_param_22_unit_selected != null && Cmb_param_22_unit_selected.Key == UNIT_IN)
                {
                    // Only the current unit's picks are refilled; the other unit's picks keep
                    // their earlier values.
                    Cmb_param_04_resolution_A_parameters_selected_IN = GetSelectedByKey(Cmb_param_04_resolution_IN_Parameters, param.Param_04_A, Cmb_param_04_resolution_A_parameters_selected_IN);
                    Cmb_param_04_resolution_B_parameters_selected_IN = GetSelectedByKey(Cmb_param_04_resolution_IN_Parameters, param.Param_04_B, Cmb_param_04_resolution_B_parameters_selected_IN);
                }
                else
                {
                    Cmb_param_04_resolution_A_parameters_selected_MM = GetSelectedByKey(Cmb_param_04_resolution_MM_Parameters, param.Param_04_A, Cmb_param_04_resolution_A_parameters_selected_MM);
                    Cmb_param_04_resolution_B_parameters_selected_MM = GetSelectedByKey(Cmb_param_04_resolution_MM_Parameters, param.Param_04_B, Cmb_param_04_resolution_B_parameters_selected_MM);
                }
                // The remaining parameters map one to one to their lists, each falling back to its
                // current pick when the stored key is not in the list.
                Cmb_param_05_detect_function_selected = GetSelectedByKey(Cmb_param_05_detect_function, param.Param_05, Cmb_param_05_detect_function_selected);
                Cmb_param_06_count_direction_A_parameters_selected = GetSelectedByKey(Cmb_param_06_count_direction_A_Parameters, param.Param_06_A, Cmb_param_06_count_direction_A_parameters_selected);
                Cmb_param_06_count_direction_B_parameters_selected = GetSelectedByKey(Cmb_param_06_count_direction_B_Parameters, param.Param_06_B, Cmb_param_06_count_direction_B_parameters_selected);
                Cmb_param_07_origin_direction_A_parameters_selected = GetSelectedByKey(Cmb_param_07_origin_direction_A_Parameters, param.Param_07_A, Cmb_param_07_origin_direction_A_parameters_selected);
                Cmb_param_07_origin_direction_B_parameters_selected = GetSelectedByKey(Cmb_param_07_origin_direction_B_Parameters, param.Param_07_B, Cmb_param_07_origin_direction_B_parameters_selected);
                Cmb_param_08_tolerance_jud_setting_selected = GetSelectedByKey(Cmb_param_08_tolerance_jud_setting, param.Param_08, Cmb_param_08_tolerance_jud_setting_selected);
                Cmb_param_09_display_at_start_selected = GetSelectedByKey(Cmb_param_09_display_at_start, param.Param_09, Cmb_param_09_display_at_start_selected);
                Cmb_param_10_err_all_go_selected = GetSelectedByKey(Cmb_param_10_err_all_go, param.Param_10, Cmb_param_10_err_all_go_selected);
                Cmb_param_11_CH_coupling_selection_selected = GetSelectedByKey(Cmb_param_11_CH_coupling_selection, param.Param_11, Cmb_param_11_CH_coupling_selection_selected);
                Cmb_param_12_origin_redetection_selected = GetSelectedByKey(Cmb_param_12_origin_redetection, param.Param_12, Cmb_param_12_origin_redetection_selected);
                Cmb_param_13_Preset_IO_selected = GetSelectedByKey(Cmb_param_13_Preset_IO, param.Param_13, Cmb_param_13_Preset_IO_selected);
                Cmb_param_14_ch_affected_clear_selected = GetSelectedByKey(Cmb_param_14_ch_affected_clear, param.Param_14, Cmb_param_14_ch_affected_clear_selected);
                Cmb_param_15_peak_value_preset_selected = GetSelectedByKey(Cmb_param_15_peak_value_preset, param.Param_15, Cmb_param_15_peak_value_preset_selected);
                Cmb_param_16_smooting_selected = GetSelectedByKey(Cmb_param_16_smooting, param.Param_16, Cmb_param_16_smooting_selected);
                Cmb_param_17_speed_sample_selected = GetSelectedByKey(Cmb_param_17_speed_sample, param.Param_17, Cmb_param_17_speed_sample_selected);
                Cmb_param_18_hide_lowest_order_selected = GetSelectedByKey(Cmb_param_18_hide_lowest_order, param.Param_18, Cmb_param_18_hide_lowest_order_selected);
                Cmb_param_19_arbitary_id_selected = GetSelectedByKey(Cmb_param_19_arbitary_id, param.Param_19, Cmb_param_19_arbitary_id_selected);
                Cmb_param_20_power_save_selected = GetSelectedByKey(Cmb_param_20_power_save, param.Param_20, Cmb_param_20_power_save_selected);
            }
        }

        private void GetInitTemplateSelected(string name)
        {
            // A null name, or a null template list, keeps the defaults.
            if (name != null && XmlEJCountersTemplate != null)
            {
                // The name is trimmed to match, because saved names are trimmed in
                // GetEjcounterOnForm.
                name = name.Trim();
                // The loop does not stop at a match: with two templates of the same name, the
                // later one ends up selected, and each match refills the form.
                foreach (var item in XmlEJCountersTemplate)
                {
                    // Ordinal comparison, so a name differing only in case finds nothing.
                    if (item.Name == name)
                    {
                        XmlEJCounterSelectedTemplate = item;
                    }
                }
            }
        }

        /// <summary>
        /// Save data to Xml file
        /// </summary>
        /// <param name="windows"></param>
        private void SaveEjcounterTemplate(Window windows)
        {
            try
            {
                // Reads the form first; a missing selection throws here, before any prompt is
                // shown.
                var newXmlEJCounter = GetEjcounterOnForm();

                // Names come from the static list, not the dialog's list; a null static list makes
                // Select throw, which ends in the save error message.
                var templateNameSet = new HashSet<string>(XmlStaticData.XmlEJCountersList.Select(item => item.Name));
                var messageBoxResult = MessageBoxResult.OK;
                // Prompts only when the name exists and differs from the selected template's name.
                // Selected "A", saved as "A": no prompt. Selected "A", saved as an existing "B":
                // prompt. Nothing selected and the name exists: prompt.
                if (templateNameSet.Contains(newXmlEJCounter.Name)
                    && (XmlEJCounterSelectedTemplate == null || XmlEJCounterSelectedTemplate.Name != newXmlEJCounter.Name))
                {
                    // The button captions are set and registered only around this one box and
                    // unregistered right after it closes.
                    MessageBoxManager.OK = "OK";
                    MessageBoxManager.Cancel = "Cancel";
                    MessageBoxManager.Register();
                    messageBoxResult = MessageBox.Show(MessageBoxView.GetMessageOfKey("", "286_ConfirmDialog_03"), "", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                    MessageBoxManager.Unregister();
                }
                // Cancel, or closing the box, ends the save before anything is written.
                if (messageBoxResult != MessageBoxResult.OK)
                {
                    return;
                }

                // The name becomes the file name below, so a name with characters a file name may
                // not hold is rejected first, showing the returned message.
                var validateResult = XMLHelper.ValidateFileNameContainInvalidCharacters(newXmlEJCounter.Name);
                if (!validateResult.IsValid)
                {
                    MessageBox.Show(validateResult.Message, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Folder and file name come from the template name, so a name already in use
                // points at that template's file.
                _xmlHelper.WriteGenericDataToXml(newXmlEJCounter, XmlConstant.FOLDER_EJCOUNTER_TEMPLATE_PATH, newXmlEJCounter.Name);
                // The static list is reread from the folder; the dialog's own list is patched
                // below rather than rebuilt from it.
                XmlStaticData.XmlEJCountersList = _xmlHelper.GetEJcouterTemplateListFromXmlData();

                // Looked up by name in the dialog's list, which may differ from the static list
                // just reread.
                var xmlEJCounterSaved = XmlEJCountersTemplate.FirstOrDefault(item => item.Name == newXmlEJCounter.Name);
                if (xmlEJCounterSaved != null)
                {
                    // Updates the existing object in place so the collection holds no duplicate
                    // entry, and keeps it selected after sorting.
                    GetEjcounterOnForm(xmlEJCounterSaved);
                    // Sorting builds a new collection, and assigning it notifies the view.
                    XmlEJCountersTemplate = new ObservableCollection<XmlEJCounter>(XmlEJCountersTemplate.OrderBy(o => o.Name));
                    // If this template is already selected the setter does nothing; otherwise the
                    // form refills from it, with the values just written into it.
                    XmlEJCounterSelectedTemplate = xmlEJCounterSaved;
                }
                else
                {
                    // A new name is appended and the list re-sorted; the selection is cleared,
                    // which leaves the form holding the saved values.
                    XmlEJCountersTemplate.Add(newXmlEJCounter);
                    XmlEJCountersTemplate = new ObservableCollection<XmlEJCounter>(XmlEJCountersTemplate.OrderBy(o => o.Name));
                    XmlEJCounterSelectedTemplate = null;
                }
                // Shown only after the write and both list updates have succeeded.
                MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception e)
            {
                // Any failure, from a missing selection to the file write, is logged and reported;
                // the dialog stays open.
                _logger.Error("Error SaveEjcounterTemplate: " + e.Message);
                MessageBox.Show(MessageBoxView.GetMessageOfKey("", "TemplateSaveError"), "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the template from the form. Throws when a parameter has no selection; the save
        /// then shows the save error.
        /// </summary>
        private XmlEJCounter GetEjcounterOnForm(XmlEJCounter xmlEJCounter = null)
        {
            // Trimming goes through the setter, so the text box shows the trimmed name too; a null
            // or empty name stays as it is.
            if (!string.IsNullOrEmpty(TxtEjcounterTemplateName))
            {
                TxtEjcounterTemplateName = TxtEjcounterTemplateName.Trim();
            }
            // Without an argument a new template is built; with one, that object is changed in
            // place and returned.
            if (xmlEJCounter == null) { xmlEJCounter = new XmlEJCounter(); }
            // Any key but UNIT_IN counts as mm, so the mm picks are written unless the unit is
            // inch.
            bool isInch = Cmb_param_22_unit_selected.Key == UNIT_IN;
            xmlEJCounter.Name = TxtEjcounterTemplateName;
            // The parameters are replaced by a new object rather than edited field by field.
            xmlEJCounter.parameterEJ = new XmlEJCounterParameter
            {
                Param_03 = Cmb_param_03_display_mode_selected.Key,
                Param_04_A = isInch ? Cmb_param_04_resolution_A_parameters_selected_IN.Key : Cmb_param_04_resolution_A_parameters_selected_MM.Key,
                Param_04_B = isInch ? Cmb_param_04_resolution_B_parameters_selected_IN.Key : Cmb_param_04_resolution_B_parameters_selected_MM.Key,
                Param_05 = Cmb_param_05_detect_function_selected.Key,
                Param_06_A = Cmb_param_06_count_direction_A_parameters_selected.Key,
                Param_06_B = Cmb_param_06_count_direction_B_parameters_selected.Key,
                Param_07_A = Cmb_param_07_origin_direction_A_parameters_selected.Key,
                Param_07_B = Cmb_param_07_origin_direction_B_parameters_selected.Key,
                Param_08 = Cmb_param_08_tolerance_jud_setting_selected.Key,
                Param_09 = Cmb_param_09_display_at_start_selected.Key,
                Param_10 = Cmb_param_10_err_all_go_selected.Key,
                Param_11 = Cmb_param_11_CH_coupling_selection_selected.Key,
                Param_12 = Cmb_param_12_origin_redetection_selected.Key,
                Param_13 = Cmb_param_13_Preset_IO_selected.Key,
                Param_14 = Cmb_param_14_ch_affected_clear_selected.Key,
                Param_15 = Cmb_param_15_peak_value_preset_selected.Key,
                Param_16 = Cmb_param_16_smooting_selected.Key,
                Param_17 = Cmb_param_17_speed_sample_selected.Key,
                Param_18 = Cmb_param_18_hide_lowest_order_selected.Key,
                Param_19 = Cmb_param_19_arbitary_id_selected.Key,
                Param_20 = Cmb_param_20_power_save_selected.Key,
                Param_22 = Cmb_param_22_unit_selected.Key
            };
            return xmlEJCounter;
        }

        #endregion
    }
}
