/*
 * Builds the option lists for the counter settings combo boxes from resource strings whose keys
 * use the _CounterSettingDialog_ prefix, and keeps them as static shared state. Each private
 * loader passes a key range and one number to ResourceDictionaryHelper, which assigns one backing
 * field through an out parameter. The resolution and arbitrary-ID loaders also fill a template
 * field, using a second call with identical arguments. GetInitDefaultComboboxs runs every loader
 * in a fixed order and must run before the public properties are read, since until then they
 * return null. The properties expose the fields and let callers swap in other collections.
 */
using SyveDex.Utilities;
using SyveDex.ViewModel;
using System;
using System.Collections.ObjectModel;

namespace SyveDex.Helpers
{
    /// <summary>
    /// Has no instance state: every member is static, so all callers share the same collections,
    /// and a later GetInitDefaultComboboxs call reassigns them for everyone.
    /// </summary>
    public class DropdownListDataHelper
    {

        /// <summary>
        /// Logger named after this class through reflection; only GetInitDefaultComboboxs writes to
        /// it, and it records just the exception message.
        /// </summary>
        protected static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Backing fields for the properties below. Each stays null until its loader runs, and is
        /// assigned only through the out argument of a ResourceDictionaryHelper call or through its
        /// property setter.
        /// </summary>
        private static ObservableCollection<CboKeyValue> _cmb_param_01_key_protect;
        private static ObservableCollection<CboKeyValue> _cmb_param_03_display_mode;
        private static ObservableCollection<CboKeyValue> _cmb_param_04_resolution_MM_parameters;
        private static ObservableCollection<CboKeyValue> _cmb_param_04_resolution_IN_parameters;
        /// <summary>
        /// The template resolution fields are filled in the same loader as the MM and IN lists,
        /// from identical arguments, so no loader fills one without the other.
        /// </summary>
        private static ObservableCollection<CboKeyValue> _cmb_param_04_resolution_MM_parameters_Template;
        private static ObservableCollection<CboKeyValue> _cmb_param_04_resolution_IN_parameters_Template;
        private static ObservableCollection<CboKeyValue> _cmb_param_05_detect_function;
        private static ObservableCollection<CboKeyValue> _cmb_param_06_count_direction_A_parameters;
        private static ObservableCollection<CboKeyValue> _cmb_param_06_count_direction_B_parameters;
        private static ObservableCollection<CboKeyValue> _cmb_param_07_origin_direction_A_parameters;
        private static ObservableCollection<CboKeyValue> _cmb_param_07_origin_direction_B_parameters;
        private static ObservableCollection<CboKeyValue> _cmb_param_08_tolerance_jud_setting;
        private static ObservableCollection<CboKeyValue> _cmb_param_10_err_all_go;
        private static ObservableCollection<CboKeyValue> _cmb_param_09_display_at_start;
        private static ObservableCollection<CboKeyValue> _cmb_param_11_CH_coupling_selection;
        private static ObservableCollection<CboKeyValue> _cmb_param_12_origin_redetection;
        private static ObservableCollection<CboKeyValue> _cmb_param_13_preset_IO;
        private static ObservableCollection<CboKeyValue> _cmb_param_14_ch_affected_clear;
        private static ObservableCollection<CboKeyValue> _cmb_param_15_peak_value_preset;
        private static ObservableCollection<CboKeyValue> _cmb_param_16_smooting;
        private static ObservableCollection<CboKeyValue> _cmb_param_17_speed_sample;
        private static ObservableCollection<CboKeyValue> _cmb_param_18_hide_lowest_order;
        /// <summary>
        /// Filled in the same loader as the arbitrary-ID list, through a second identical
        /// suffix-based call.
        /// </summary>
        private static ObservableCollection<CboKeyValue> _cmb_param_19_arbitary_id;
        private static ObservableCollection<CboKeyValue> _cmb_param_19_arbitary_id_template;
        /// <summary>
        /// Like the arbitrary-ID lists, this field is filled by the suffix-based helper rather than
        /// the prefix-based one.
        /// </summary>
        private static ObservableCollection<CboKeyValue> _cmb_param_20_power_save;
        private static ObservableCollection<CboKeyValue> _cmb_param_22_unit;

        #region Properties
        /// <summary>
        /// Every property in this region follows this pattern. The setter compares by reference and
        /// only stores a different instance; null is accepted. No change notification is raised, so
        /// code that already read the old collection keeps using it.
        /// </summary>
        public static ObservableCollection<CboKeyValue> Cmb_param_01_key_protect
        {
            // Returns null until GetInitDefaultComboboxs has run, or if that run stopped before
            // reaching this list's loader.
            get { return _cmb_param_01_key_protect; }
            set
            {
                if (_cmb_param_01_key_protect != value)
                {
                    _cmb_param_01_key_protect = value;
                }
            }
        }

        public static ObservableCollection<CboKeyValue> Cmb_param_03_display_mode
        {
            get { return _cmb_param_03_display_mode; }
            set
            {
                if (_cmb_param_03_display_mode != value)
                {
                    _cmb_param_03_display_mode = value;
                }
            }
        }

        /// <summary>
        /// The MM and IN resolution lists have separate properties, and nothing in this class
        /// chooses between them; the caller reads whichever one it needs.
        /// </summary>
        public static ObservableCollection<CboKeyValue> Cmb_param_04_resolution_MM_Parameters
        {
            get { return _cmb_param_04_resolution_MM_parameters; }
            set
            {
                if (_cmb_param_04_resolution_MM_parameters != value)
                {
                    _cmb_param_04_resolution_MM_parameters = value;
                }
            }
        }

        public static ObservableCollection<CboKeyValue> Cmb_param_04_resolution_IN_Parameters
        {
            get { return _cmb_param_04_resolution_IN_parameters; }
            set
            {
                if (_cmb_param_04_resolution_IN_parameters != value)
                {
                    _cmb_param_04_resolution_IN_parameters = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_05_detect_function
        {
            get { return _cmb_param_05_detect_function; }
            set
            {
                if (_cmb_param_05_detect_function != value)
                {
                    _cmb_param_05_detect_function = value;
                }
            }
        }


        /// <summary>
        /// Exposes the second collection filled by the MM resolution loader. Replacing it through
        /// this setter does not touch the non-template MM list.
        /// </summary>
        public static ObservableCollection<CboKeyValue> Cmb_param_04_resolution_MM_Parameters_Template
        {
            get { return _cmb_param_04_resolution_MM_parameters_Template; }
            set
            {
                if (_cmb_param_04_resolution_MM_parameters_Template != value)
                {
                    _cmb_param_04_resolution_MM_parameters_Template = value;
                }
            }
        }

        /// <summary>
        /// Exposes the second collection filled by the IN resolution loader. It is independent of
        /// the non-template IN property once either is reassigned.
        /// </summary>
        public static ObservableCollection<CboKeyValue> Cmb_param_04_resolution_IN_Parameters_Template
        {
            get { return _cmb_param_04_resolution_IN_parameters_Template; }
            set
            {
                if (_cmb_param_04_resolution_IN_parameters_Template != value)
                {
                    _cmb_param_04_resolution_IN_parameters_Template = value;
                }
            }
        }

        /// <summary>
        /// The A and B count-direction lists come from separate, adjacent key ranges and are
        /// exposed separately.
        /// </summary>
        public static ObservableCollection<CboKeyValue> Cmb_param_06_count_direction_A_Parameters
        {
            get { return _cmb_param_06_count_direction_A_parameters; }
            set
            {
                if (_cmb_param_06_count_direction_A_parameters != value)
                {
                    _cmb_param_06_count_direction_A_parameters = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_06_count_direction_B_Parameters
        {
            get { return _cmb_param_06_count_direction_B_parameters; }
            set
            {
                if (_cmb_param_06_count_direction_B_parameters != value)
                {
                    _cmb_param_06_count_direction_B_parameters = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_07_origin_direction_A_Parameters
        {
            get { return _cmb_param_07_origin_direction_A_parameters; }
            set
            {
                if (_cmb_param_07_origin_direction_A_parameters != value)
                {
                    _cmb_param_07_origin_direction_A_parameters = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_07_origin_direction_B_Parameters
        {
            get { return _cmb_param_07_origin_direction_B_parameters; }
            set
            {
                if (_cmb_param_07_origin_direction_B_parameters != value)
                {
                    _cmb_param_07_origin_direction_B_parameters = value;
                }
            }
        }

        /// <summary>
        /// The tolerance list is one of the lists loaded from a wider range, 108 to 110, rather
        /// than a pair of keys.
        /// </summary>
        public static ObservableCollection<CboKeyValue> Cmb_param_08_tolerance_jud_setting
        {
            get { return _cmb_param_08_tolerance_jud_setting; }
            set
            {
                if (_cmb_param_08_tolerance_jud_setting != value)
                {
                    _cmb_param_08_tolerance_jud_setting = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_10_err_all_go
        {
            get { return _cmb_param_10_err_all_go; }
            set
            {
                if (_cmb_param_10_err_all_go != value)
                {
                    _cmb_param_10_err_all_go = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_09_display_at_start
        {
            get { return _cmb_param_09_display_at_start; }
            set
            {
                if (_cmb_param_09_display_at_start != value)
                {
                    _cmb_param_09_display_at_start = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_11_CH_coupling_selection
        {
            get { return _cmb_param_11_CH_coupling_selection; }
            set
            {
                if (_cmb_param_11_CH_coupling_selection != value)
                {
                    _cmb_param_11_CH_coupling_selection = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_12_origin_redetection
        {
            get { return _cmb_param_12_origin_redetection; }
            set
            {
                if (_cmb_param_12_origin_redetection != value)
                {
                    _cmb_param_12_origin_redetection = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_13_Preset_IO
        {
            get { return _cmb_param_13_preset_IO; }
            set
            {
                if (_cmb_param_13_preset_IO != value)
                {
                    _cmb_param_13_preset_IO = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_14_ch_affected_clear
        {
            get { return _cmb_param_14_ch_affected_clear; }
            set
            {
                if (_cmb_param_14_ch_affected_clear != value)
                {
                    _cmb_param_14_ch_affected_clear = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_15_peak_value_preset
        {
            get { return _cmb_param_15_peak_value_preset; }
            set
            {
                if (_cmb_param_15_peak_value_preset != value)
                {
                    _cmb_param_15_peak_value_preset = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_16_smooting
        {
            get { return _cmb_param_16_smooting; }
            set
            {
                if (_cmb_param_16_smooting != value)
                {
                    _cmb_param_16_smooting = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_17_speed_sample
        {
            get { return _cmb_param_17_speed_sample; }
            set
            {
                if (_cmb_param_17_speed_sample != value)
                {
                    _cmb_param_17_speed_sample = value;
                }
            }
        }
        public static ObservableCollection<CboKeyValue> Cmb_param_18_hide_lowest_order
        {
            get { return _cmb_param_18_hide_lowest_order; }
            set
            {
                if (_cmb_param_18_hide_lowest_order != value)
                {
                    _cmb_param_18_hide_lowest_order = value;
                }
            }
        }
        /// <summary>
        /// Filled by the suffix-based helper from the range 4549 to 4599, unlike the prefix-based
        /// lists above.
        /// </summary>
        public static ObservableCollection<CboKeyValue> Cmb_param_19_arbitary_id
        {
            get { return _cmb_param_19_arbitary_id; }
            set
            {
                if (_cmb_param_19_arbitary_id != value)
                {
                    _cmb_param_19_arbitary_id = value;
                }
            }
        }

        /// <summary>
        /// Exposes the second collection filled by the arbitrary-ID loader, which uses the same
        /// range and number as the list above.
        /// </summary>
        public static ObservableCollection<CboKeyValue> Cmb_param_19_arbitary_id_template
        {
            get { return _cmb_param_19_arbitary_id_template; }
            set
            {
                if (_cmb_param_19_arbitary_id_template != value)
                {
                    _cmb_param_19_arbitary_id_template = value;
                }
            }
        }
        /// <summary>
        /// Loaded by the suffix-based helper with the flag set to true, unlike the arbitrary-ID
        /// lists.
        /// </summary>
        public static ObservableCollection<CboKeyValue> Cmb_param_20_power_save
        {
            get { return _cmb_param_20_power_save; }
            set
            {
                if (_cmb_param_20_power_save != value)
                {
                    _cmb_param_20_power_save = value;
                }
            }
        }
        /// <summary>
        /// Loaded last by GetInitDefaultComboboxs, so any earlier failing loader leaves this
        /// property null on a first run.
        /// </summary>
        public static ObservableCollection<CboKeyValue> Cmb_param_22_unit
        {
            get { return _cmb_param_22_unit; }
            set
            {
                if (_cmb_param_22_unit != value)
                {
                    _cmb_param_22_unit = value;
                }
            }
        }
        #endregion 

        #region Initiation Data
        //1. Key Protect
        private static void GetParam_01_keyProtect()

        {
            // The three numbers are handed unchanged to the resource helper. Their meaning as a
            // key range and suffix lies in that helper, so they must match the resource
            // dictionary entries with this prefix.
            int startKey = 83;
            int endKey = 84;
            int suffix = 27;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_01_key_protect, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }


        //3. DisplayMode
        private static void GetParam_03_displayMode()

        {
            // Same call shape as key protect. Only the two bounds, the number and the target field
            // change between the prefix loaders; the trailing 0, the prefix string and true are
            // identical in each.
            int startKey = 86;
            int endKey = 93;
            int suffix = 29;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_03_display_mode, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        //4. Resolution
        private static void GetParam_04_resolution_MM_Parameters()
        {
            // Both MM resolution lists come from 59 to 62 with 14. Editing these numbers moves the
            // live and the template list together.
            int startKey = 59;
            int endKey = 62;
            int suffix = 14;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_04_resolution_MM_parameters, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
            // A second call with the same arguments fills the template field. Each field is
            // assigned by its own call rather than copied from the other in this code.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_04_resolution_MM_parameters_Template, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        private static void GetParam_04_resolution_IN_Parameters()
        {
            int startKey = 64;
            int endKey = 67;
            // Unlike the other prefix lists, this suffix lies outside the key range, 64 to
            // 67.
            int suffix = 162;
            // The non-template and template IN lists are both built from these three values, as
            // with MM.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_04_resolution_IN_parameters, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_04_resolution_IN_parameters_Template, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }

        //5. Detect function
        private static void GetParam_05_detectFunction()

        {
            // The detect-function list uses the pair 79 and 80 with 24.
            int startKey = 79;
            int endKey = 80;
            int suffix = 24;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_05_detect_function, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        //6. Count Direction
        private static void GetParam_06_countDirection_A_Parameters()

        {
            // Count direction A uses 69 to 70 with 18.
            int startKey = 69;
            int endKey = 70;
            int suffix = 18;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_06_count_direction_A_parameters, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        private static void GetParam_06_countDirection_B_Parameters()

        {
            // Direction B follows A's range directly, 71 to 72 after 69 to 70, with the number
            // advanced by one, 19 after 18. The origin-direction pair below uses the same layout.
            int startKey = 71;
            int endKey = 72;
            int suffix = 19;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_06_count_direction_B_parameters, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        //7. Origin Direction
        private static void GetParam_07_originDirection_A_Parameters()

        {
            // Origin direction A uses 74 to 75 with 21.
            int startKey = 74;
            int endKey = 75;
            int suffix = 21;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_07_origin_direction_A_parameters, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        private static void GetParam_07_originDirection_B_Parameters()

        {
            // Origin direction B uses 76 to 77 with 22, again one step after A.
            int startKey = 76;
            int endKey = 77;
            int suffix = 22;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_07_origin_direction_B_parameters, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        //8. Tolerance Judmg Setting
        private static void GetParam_08_tolerance_jud_setting()

        {
            // Uses the wider span 108 to 110, like the other three-key ranges for origin
            // re-detection, smoothing and speed sample.
            int startKey = 108;
            int endKey = 110;
            int suffix = 39;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_08_tolerance_jud_setting, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        //9. Display at start
        private static void GetParam_09_display_at_start()

        {
            // Display-at-start uses 95 and 96 with 31.
            int startKey = 95;
            int endKey = 96;
            int suffix = 31;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_09_display_at_start, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        //10. Err output at all GO
        private static void GetParam_10_err_all_go()

        {
            // The error-output list uses 128 and 129 with 52.
            int startKey = 128;
            int endKey = 129;
            int suffix = 52;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_10_err_all_go, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }

        //11. CH Coupling Selection
        private static void GetParam_11_CH_couplingSelection()

        {
            // CH coupling uses 138 and 139 with 58. It is loaded after origin re-detection's lower
            // range only because GetInitDefaultComboboxs follows parameter numbers, not key order.
            int startKey = 138;
            int endKey = 139;
            int suffix = 58;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_11_CH_coupling_selection, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        //12. Origin re-detection
        private static void GetParam_12_originRedetection()

        {
            // Origin re-detection spans 131 to 133 with 54.
            int startKey = 131;
            int endKey = 133;
            int suffix = 54;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_12_origin_redetection, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }

        //13 Preset(IO));
        private static void GetParam_13_PresetIO()

        {
            // Preset IO uses 141 and 142 with 60.
            int startKey = 141;
            int endKey = 142;
            int suffix = 60;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_13_preset_IO, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }

        //14. CH affected clear
        private static void GetParam_14_ch_affectedClear()

        {
            // The affected-clear list uses 135 and 136 with 56.
            int startKey = 135;
            int endKey = 136;
            int suffix = 56;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_14_ch_affected_clear, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }

        //15 Peak Value preset
        private static void GetParam_15_peakValuePreset()

        {
            // The peak-value preset list uses 112 and 113 with 41.
            int startKey = 112;
            int endKey = 113;
            int suffix = 41;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_15_peak_value_preset, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }

        //16 Smooting
        private static void GetParam_16_smooting()

        {
            // Smoothing spans 98 to 100 with 33.
            int startKey = 98;
            int endKey = 100;
            int suffix = 33;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_16_smooting, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }
        //17 Speed sample
        private static void GetParam_17_speedSample()

        {
            // Speed sample spans 115 to 117 with 43.
            int startKey = 115;
            int endKey = 117;
            int suffix = 43;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_17_speed_sample, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }

        //18 Hide lowest order
        private static void GetParam_18_hideLowestOrder()

        {
            // Hide-lowest-order uses 102 and 103 with 35.
            int startKey = 102;
            int endKey = 103;
            int suffix = 35;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_18_hide_lowest_order, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }

        //19 Arbitrary ID
        private static void GetParam_19_arbitaryId()

        {
            // Switches to GetResourceStringCollectionParamsByKeySuffixes with a far wider range.
            // The number is passed as a prefix, and no prefix string or 0 argument is given.
            int startKey = 4549;
            int endKey = 4599;
            int prefix = 119;
            // Passes false where the power-save loader passes true; what that flag selects is
            // decided inside the helper. The next call repeats the arguments to fill the template
            // field.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeySuffixes(out _cmb_param_19_arbitary_id, startKey, endKey, prefix, false);
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeySuffixes(out _cmb_param_19_arbitary_id_template, startKey, endKey, prefix, false);
        }

        //20 Power save
        private static void GetParam_20_powerSave()

        {
            // Power save uses the suffix-based helper over 3700 to 3799 with 106, and fills only
            // one field.
            int startKey = 3700;
            int endKey = 3799;
            int prefix = 106;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeySuffixes(out _cmb_param_20_power_save, startKey, endKey, prefix, true);
        }
        //22. Unit
        private static void GetParam_22_unit()

        {
            // Unit goes back to the prefix-based helper, with 122 and 123 and 47.
            int startKey = 122;
            int endKey = 123;
            int suffix = 47;
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmb_param_22_unit, startKey, endKey, suffix, 0, "_CounterSettingDialog_", true);
        }

        /// <summary>
        /// Runs each loader in turn inside one try block. If a loader throws, the remaining ones
        /// are skipped and the error is logged. Fields not yet reached keep their earlier values,
        /// which are null on a first run. Calling it again reloads every list and replaces the
        /// shared collections.
        /// </summary>
        public static void GetInitDefaultComboboxs()

        {
            try
            {
                GetParam_01_keyProtect();
                GetParam_03_displayMode();
                GetParam_04_resolution_MM_Parameters();
                GetParam_04_resolution_IN_Parameters();
                GetParam_05_detectFunction();
                GetParam_06_countDirection_A_Parameters();
                GetParam_06_countDirection_B_Parameters();
                GetParam_07_originDirection_A_Parameters();
                GetParam_07_originDirection_B_Parameters();
                GetParam_08_tolerance_jud_setting();
                GetParam_09_display_at_start();
                GetParam_10_err_all_go();
                GetParam_11_CH_couplingSelection();
                GetParam_12_originRedetection();
                GetParam_13_PresetIO();
                GetParam_14_ch_affectedClear();
                GetParam_15_peakValuePreset();
                GetParam_16_smooting();
                GetParam_17_speedSample();
                GetParam_18_hideLowestOrder();
                // The arbitrary-ID and power-save lists come late in the sequence, so an exception
                // in any earlier loader leaves them unset.
                GetParam_19_arbitaryId();
                GetParam_20_powerSave();
                GetParam_22_unit();
            }
            catch (Exception ex)
            {

                // The exception is not rethrown, so a caller cannot tell from this method that
                // loading stopped early.
                _logger.Error(ex.Message);
            }

        }
        #endregion

    }
}
