/*
 * Backs the main window. It restores the saved logging and update settings, keeps the shared lists
 * of device channels and arithmetic channels, and turns menu and button actions into work. That
 * work covers template import and export, arithmetic channel editing, interface module connection
 * and CSV logging. Many values are copied into static fields so that other classes and SaveSetting
 * can read them without an instance. The constructor runs InitData and the template setup before
 * it builds the commands. Logging either runs on a worker task that appends rows until Measuring
 * turns false, or, in key mode, collects one row per key press and writes them all when measuring
 * stops.
 */
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Logging.command;
using SyveDex.Logging.models;
using SyveDex.Logging.Utilities;
using SyveDex.Services;
using SyveDex.Utilities;
using SyveDex.Xml.Common;
using SyveDex.Xml.Model;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Cursors = System.Windows.Input.Cursors;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using Mouse = System.Windows.Input.Mouse;

namespace SyveDex.ViewModel
{
    public class MainScreenViewModel : BaseViewModel
    {
        private bool _Measuring;
        // Counts the started logging runs, so a run replaced by a restart ends.
        private int loggingRun;
        /// <summary>
        /// Static copy of Measuring, written by its setter, so code without this instance can tell
        /// whether a logging run is active.
        /// </summary>
        public static bool CheckMeasuring;

        #region Fields

        /// <summary>
        /// Static copies of the four logging mode check boxes, written by their setters;
        /// SaveSetting reads these to choose which mode name to store.
        /// </summary>
        public static bool isChecktimerLogging;
        public static bool isCheckAlwaysLogging;
        public static bool isCheckKeyLogging;
        public static bool isCheckOKLogging;

        /// <summary>
        /// Static copy of TxtTimer, written by its setter.
        /// </summary>
        public static string TimeLogging;

        #endregion Fields

        /// <summary>
        /// Backing fields for whether the OK, Key and Timer option controls are enabled; the
        /// IsCheck* setters and the Measuring setter write them.
        /// </summary>
        private bool _IsEnabledCheckOK;
        private bool _IsEnabledCheckKey;
        private bool _IsEnabledCheckTime;

        private bool _IsExpandableLogging;

        /// <summary>
        /// This field is public, and writing it directly skips the ItemUpdateSelect setter, so
        /// Constant.INDEX_TIME and Constant.TIME_UPDATE_DATA would not follow.
        /// </summary>
        public int _ItemUpdateSelect;
        /// <summary>
        /// Backing store of the static listCHArithmeticsSetting, the arithmetic channel list shared
        /// by every instance and by the calculation task.
        /// </summary>
        public static ObservableCollection<CHArithmetic> _listCHArithmeticsSetting;

        /// <summary>
        /// Interface modules shown on the main screen; the constructor fills it from
        /// ThreadCheckUSB.
        /// </summary>
        private ObservableCollection<ModuleIF> _List;
        /// <summary>
        /// These command fields stay null until their properties further down are first read.
        /// </summary>
        private ICommand CommandIfUnitSetting;
        private ICommand CommandVCPDisconnect;
        private ICommand CommandStopConnecting;
        private ICommand CommandVCPConnect;
        /// <summary>
        /// The module whose setting dialog is being opened; IFUnitSettingCommandExecuted sets it
        /// just before it shows the IF unit setting dialog.
        /// </summary>
        public static ModuleIF moduleIFCurrent;
        private ObservableCollection<CHArithmetic> _ListArthmeticCHSetting;
        private bool _IsCheckAlwaysOnGet;
        private bool _IsCheckTimer;
        private string _TxtTimer;
        private bool _IsCheckKey;
        private bool _IsCheckOk;
        /// <summary>
        /// Static copy of itemSelectCh_CHA, the channel whose tolerance result drives OK-mode
        /// logging; SaveSetting stores its ID.
        /// </summary>
        public static CH stitemSelectCh_CHA;
        private CH _itemSelectCh_CHA;
        private ObservableCollection<CH> _ListChAndArthmeticCH;
        /// <summary>
        /// Keys of the template type combo entries; GetTemplateType sets each entry's Key to "0"
        /// plus its index, so the first three entries get these three keys.
        /// </summary>
        private const string EJCOUNTER_TEMPLATE_TYPE = "00";
        private const string CHANEL_TEMPLATE_TYPE = "01";
        private const string ARITHMETIC_TEMPLATE_TYPE = "02";
        private ObservableCollection<CboKeyValue> _cmbTemplateTypes;
        private CboKeyValue _cmbTemplateTypeSelected;
        private ObservableCollection<string> _templateList;

        #region property

        public string DisplayNameIFinApp { get; set; }

        #endregion change

        #region Export TEMPLATE by Save File Dialog

        public ICommand CommandMenuExport { get; set; }

        #endregion Export TEMPLATE by Save File Dialog

        #region Import TEMPLATE

        public ICommand CommandMenuImport { get; set; }

        #endregion Import TEMPLATE

        #region Exit Application

        public ICommand CommandMenuExitApp { get; set; }

        #endregion Exit Application

        #region Menu Excute

        public ICommand CommandMenuSetting { get; set; }

        #endregion Menu Excute

        #region Menu Excute

        public ICommand CommandAppAbout { get; set; }

        #endregion Menu Excute

        #region Menu Excute

        public ICommand CommandAppSetupManual { get; set; }

        #endregion Menu Excute

        #region Loaded

        public ICommand CommandLoaded { get; set; }

        #endregion

        #region Open Dialog Output Setting

        public ICommand CommmandOutputSetting { get; set; }

        #endregion Open Dialog Output Setting

        #region START/TOP Measuring

        public ICommand CommandMeasure { get; set; }

        #endregion START/TOP Measuring

        #region START/TOP Measuring For Key

        public ICommand CommandMeasureKey { get; set; }

        /// <summary>
        /// Setting true locks the logging option expander and the OK option while a run is active.
        /// Setting false unlocks them and resets NoIDKey to 1, so the next key-mode run numbers its
        /// rows from 1 again. IsEnabledCheckOK is also written by IsCheckOk, so whichever setter
        /// ran last decides it.
        /// </summary>
        public bool Measuring
        {
            get
            {
                return _Measuring;
            }
            set
            {
                _Measuring = value;
                if (Measuring)
                {
                    IsExpandableLogging = false;
                    IsEnabledCheckOK = false;
                }
                else
                {
                    NoIDKey = 1;
                    IsExpandableLogging = true;
                    IsEnabledCheckOK = true;
                }
                // The static copy is updated before listeners are notified, so a handler of the
                // change already sees the new value there.
                CheckMeasuring = Measuring;
                OnPropertyChanged("Measuring");
            }
        }

        public bool IsEnabledCheckOK
        {
            get
            {
                return _IsEnabledCheckOK;
            }
            set
            {
                _IsEnabledCheckOK = value;
                OnPropertyChanged("IsEnabledCheckOK");
            }
        }

        public bool IsEnabledCheckKey
        {
            get
            {
                return _IsEnabledCheckKey;
            }
            set
            {
                _IsEnabledCheckKey = value;
                OnPropertyChanged("IsEnabledCheckKey");
            }
        }

        public bool IsEnabledCheckTime
        {
            get
            {
                return _IsEnabledCheckTime;
            }
            set
            {
                _IsEnabledCheckTime = value;
                OnPropertyChanged("IsEnabledCheckTime");
            }
        }

        /// <summary>
        /// Whether the logging settings area can be expanded; the Measuring setter makes it false
        /// for the length of a run.
        /// </summary>
        public bool IsExpandableLogging
        {
            get
            {
                return _IsExpandableLogging;
            }
            set
            {
                _IsExpandableLogging = value;
                OnPropertyChanged("IsExpandableLogging");
            }
        }

        /// <summary>
        /// Shared logging settings. InitData points this at LoggingCSV.Instance and loads the saved
        /// values into it, and the measure commands and the output setting dialog read it.
        /// </summary>
        public static LoggingCSV LoggingCSV { get; set; }

        #endregion START/TOP Measuring For Key

        public int ItemUpdateSelect
        {
            get
            {
                return _ItemUpdateSelect;
            }
            set
            {
                _ItemUpdateSelect = value;
                // The chosen interval becomes the poll period and the Timer/OK logging period,
                // and its index is what SaveSetting stores.
                if (value >= 0 && value < Constant.UPDATE_TIME_TABLE.Length)
                {
                    Constant.INDEX_TIME = value;
                    Constant.TIME_UPDATE_DATA = Constant.UPDATE_TIME_TABLE[value];
                }
                OnPropertyChanged("ItemUpdateSelect");
            }
        }

        #region variable

        /// <summary>
        /// Row number for key-mode logging. It is passed by reference to ExportFileLogging on each
        /// key press, and the Measuring setter puts it back to 1 when a run stops.
        /// </summary>
        private int NoIDKey = 1;

        #endregion variable

        #region Define Command TOP dislay

        /// <summary>
        /// Readonly and refilled in place by CalculateWidgetContextMenu, so a binding to
        /// WidgetMenuItems keeps the same collection.
        /// </summary>
        private readonly ObservableCollection<MenuItemViewModel> _widgetMenuItems =
            new ObservableCollection<MenuItemViewModel>();

        /// <summary>
        /// Arithmetic channels removed by the delete command and waiting for the calculation task.
        /// That task blanks them, strips their IDs from the name blocks and then empties this list.
        /// </summary>
        public ObservableCollection<CHArithmetic> ListArthmeticCHDelete { get; set; } =
            new ObservableCollection<CHArithmetic>();

        /// <summary>
        /// Order matters here. Measuring is set first so NoIDKey and the enable flags start idle,
        /// InitData then loads the lists and saved settings, and the template types are loaded
        /// before any command can refresh template names. The commands below act only when the view
        /// passes a non-null parameter.
        /// </summary>
        [Obsolete]
        public MainScreenViewModel()
        {
            Measuring = false;
            List = ThreadCheckUSB.GetlistModuleIFConnect();
            InitData();
            GetIntForHandleTemplate();
            #region Export

            // Exports every loaded template into a folder the user picks: EJ counters first, then
            // channels, then arithmetic channels. Each template is written as its own XML file
            // named by its Name. A message appears only when all three lists were empty, and
            // errors are only logged.
            CommandMenuExport = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    try
                    {
                        bool checkExportXML = false;
                        var dialog = new CommonOpenFileDialog();
                        dialog.InitialDirectory = XmlConstant.FOLDER_APPLICATION_PATH_DESKTOP;
                        dialog.IsFolderPicker = true;
                        if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                        {
                            foreach (var xmlEJCounter in XmlStaticData.XmlEJCountersList)
                            {
                                XMLHelper.Instance.WriteGenericDataToXml<XmlEJCounter>(xmlEJCounter, dialog.FileName,
                                    xmlEJCounter.Name);
                                checkExportXML = true;
                            }
                            foreach (var xmlCH in XmlStaticData.XmlCHesList)
                            {
                                XMLHelper.Instance.WriteGenericDataToXml<XmlCH>(xmlCH, dialog.FileName,
                                    xmlCH.Name);
                                checkExportXML = true;
                            }
                            foreach (var xmlCHArithmetic in XmlStaticData.XmlCHArithmeticsList)
                            {
                                XMLHelper.Instance.WriteGenericDataToXml<XmlCHArithmetic>(xmlCHArithmetic, dialog.FileName,
                                    xmlCHArithmetic.Name);
                                checkExportXML = true;
                            }
                            if (!checkExportXML)
                            {
                                MessageBoxView.DisplayMessageBoxOfKey("MainscreenExportMessage", "");
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("MenuItemExportTemplate " + ex.Message);
                    }
                }
            });

            #endregion Export

            #region Import

            // Imports one XML template file and picks its kind from the file name prefix: "EJ_"
            // for an EJ counter, "CH_" for a channel and "CHA_" for an arithmetic channel. After
            // the import, the matching static template list is reloaded from the XML data and the
            // visible names are refreshed.
            CommandMenuImport = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    string FileName = string.Empty;
                    string openFilePath = string.Empty;
                    try
                    {
                        var dialog = new Microsoft.Win32.OpenFileDialog();
                        dialog.InitialDirectory = XmlConstant.FOLDER_APPLICATION_PATH_DESKTOP;
                        dialog.Filter = "XML files (.xml)|*.xml";
                        bool? result = dialog.ShowDialog();
                        if (result == true)
                        {
                            FileName = dialog.SafeFileName;
                            openFilePath = dialog.FileName;
                            // Names under three characters are refused before any prefix is taken,
                            // because Substring(0, 3) needs at least three characters.
                            if (string.IsNullOrEmpty(FileName) || FileName.Length < 3)
                            {
                                MessageBoxView.DisplayMessageBoxOfKey("MainscreenImportMessageRuleFileName",
                                    FileName, true);
                                return;

                            }
                            if (FileName.Substring(0, 3).Contains("EJ_"))
                            {
                                XMLHelper.Instance.ImportXmlEJCounterFromXmlFile(openFilePath, FileName);
                                XmlStaticData.XmlEJCountersList = XMLHelper.Instance.GetEJcouterTemplateListFromXmlData();
                            }
                            else if (FileName.Substring(0, 3).Contains("CH_"))
                            {
                                XMLHelper.Instance.ImportXmlCHDeviceFromXmlFile(openFilePath, FileName);
                                XmlStaticData.XmlCHesList = XMLHelper.Instance.GetCHTemplateListFromXmlData();
                            }
                            else if (FileName.Substring(0, 4).Contains("CHA_"))
                            {
                                XMLHelper.Instance.ImportXmlCHArithmeticFromXmlFile(openFilePath, FileName);
                                XmlStaticData.XmlCHArithmeticsList = XMLHelper.Instance.GetCHCalculateTemplateXmlData();

                            }
                            else
                            {
                                MessageBoxView.DisplayMessageBoxOfKey("MainscreenImportMessageRule",
                               FileName, true);
                            }
                            // Runs for any accepted dialog result, a refused prefix included, and
                            // reloads the names of the type currently chosen in the combo.
                            RefreshTemplateNamesList();
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("MenuItemImportTemplate " + ex.Message);
                        // An exception whose message is exactly "Deserialize" gets the read-error
                        // message, and any other failure gets the write-error message. Both
                        // messages show the full path of the file.
                        if (ex.Message.Equals("Deserialize"))
                        {
                            MessageBoxView.DisplayMessageBoxOfKey("MainScreenImportFileXMLError", openFilePath, true);
                            return;
                        }
                        MessageBoxView.DisplayMessageBoxOfKey("MainScreenImportWriterFileXMLError", openFilePath, true);
                    }
                }
            });

            #endregion Import

            #region ExitApp

            // The parameter is expected to be the main window; ExitApplication disconnects the
            // modules and then ends the process.
            CommandMenuExitApp = new RelayCommand<object>(p => true, p =>
            {
                var window = p as MainScreen;
                if (p != null)
                {
                    ExitApplication(window);
                }
            });

            #endregion ExitApp

            #region Setting

            CommandMenuSetting = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    try
                    {
                        if (p != null)
                        {
                            Window window = p as Window;
                            var dialog = new View.SettingDialog();
                            var rs = dialog.ShowDialog();
                            // Only a dialog result of true applies the change. The main window's
                            // language is switched and the template type combo is rebuilt, which
                            // resets its selection to the first type. Open sub-windows are then
                            // retitled and the default combo box data is reloaded.
                            if (rs != null && (bool)rs)
                            {
                                XmlLocalizationUtil.SwitchLanguage(window, SplashScreen.LanguageTag);
                                GetTemplateType();
                                switchLanguageSubWindows(p as MainScreen);
                                DropdownListDataHelper.GetInitDefaultComboboxs();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.Message);
                    }
                }
            });

            #endregion Setting

            #region About

            // Shows the version dialog modally; errors are only logged.
            CommandAppAbout = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    try
                    {
                        var dialog = new View.DialogVersion();
                        dialog.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("AppAbout " + ex.Message);
                    }
                }
            });

            #endregion About

            #region Manual

            // Opens the setup manual. It starts from the English PDF in the Document folder beside
            // the executable, then looks up the current language in Constant.LANG_TABLE and takes
            // the file at the same index in Constant.MANUAL_FILE_NAME_PDF_TABLE. The two tables
            // must therefore stay in the same order.
            CommandAppSetupManual = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    try
                    {
                        string exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        exePath = Path.Combine(exePath, "Document");
                        string filePath = Path.Combine(exePath, "99MBC148A_LG QuickSetupTool Setup Manual_en.pdf");
                        int i = 0;
                        foreach (var table in Constant.LANG_TABLE)
                        {
                            if (SplashScreen.LanguageTag.Equals(table))
                            {
                                filePath = Path.Combine(exePath, Constant.MANUAL_FILE_NAME_PDF_TABLE[i]);
                                break;
                            }
                            i++;
                        }
                        // Falls back to the English manual when the file for the language is not
                        // on disk, so a missing translation still opens a document.
                        if (!File.Exists(filePath))
                        {
                            filePath = Path.Combine(exePath, "99MBC148A_LG QuickSetupTool Setup Manual_en.pdf");
                        }
                        // The path is handed to Process.Start; any failure to open it is only
                        // logged.
                        Process.Start(filePath);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("AppAbout " + ex.Message);
                    }
                }
            });

            #endregion Manual

            #region Loaded

            // Applies the default language resources to the window once it has loaded.
            CommandLoaded = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    XmlLocalizationUtil.SwitchLanguageDefault(p as Window);
                }
            });

            #endregion Loaded

            #region Output Setting

            // The dialog gets the shared LoggingCSV, so whatever is changed there is what the next
            // measure run uses.
            CommmandOutputSetting = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    try
                    {
                        var dialog = new View.OuputContentSettingDialog(LoggingCSV);
                        dialog.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.Message);
                    }
                }
            });

            #endregion Output Setting

            #region START/TOP Measuring For Key

            // Both the key command and the measure command below capture this local, so it acts as
            // instance state. It is set true after a key-press export that did not throw, and it
            // is read and reset when measuring stops in key mode.
            var inputCheckKey = false;
            // Each key press while measuring records one row through ExportFileLogging, passing
            // true as the last argument and NoIDKey by reference; CommandMeasure writes the
            // collected rows to a file when measuring stops. With the export type None a press
            // does nothing, and outside a run the user is asked to start logging first.
            CommandMeasureKey = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    try
                    {
                        if (LoggingCSV.GetTypeFileExport == UtilityLogging.TypeFileExport.None)
                        {
                            return;
                        }
                        if (Measuring)
                        {
                            try
                            {
                                XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
                                var caculationTolerance = CaculationTolerance.Instance;
                                // Builds the same kind of path that CommandMeasure uses (save
                                // folder, auto file name, timestamp) only to test it with
                                // Path.HasExtension before the row is recorded.
                                if (!Path.HasExtension(LoggingCSV.PathSaveFile + string.Format("\\{0}{1}.CSV", Constant.FileNameLogginAuto,
                                    DateTime.Now.ToString("yyyyMMddHHmmss"))))
                                {
                                    MessageBoxView.DisplayMessageBoxOfKey("FileExportCSVNotExist", "");
                                    return;
                                }
                                caculationTolerance.ExportFileLogging(LoggingCSV, ref NoIDKey, null, null, true);
                                inputCheckKey = true;
                            }
                            catch (Exception ex)
                            {
                                _logger.Error("CommandMeasureKey Export to CSV option Key" + ex.Message);
                            }
                        }
                        else
                        {
                            MessageBoxView.DisplayMessageBoxOfKey("StartLoggingbutton", "");
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("CommandMeasureKey " + ex.Message);
                    }
                }
            });

            #endregion START/TOP Measuring For Key

            #region

            // Start/stop toggle. A start checks the save folder, the channel list and the mode
            // settings, turns the button red with the stop image and sets Measuring. A stop
            // restores the button and clears Measuring. In key mode a start only shows the wait
            // cursor and the rows come from CommandMeasureKey; in the other modes a worker task
            // appends rows to an auto-named CSV file.
            CommandMeasure = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    // With the export type None, neither start nor stop does anything, and the
                    // button is left as it is.
                    if (LoggingCSV.GetTypeFileExport == UtilityLogging.TypeFileExport.None)
                    {
                        return;
                    }
                    XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
                    var caculationTolerance = CaculationTolerance.Instance;
                    var urlSave = string.Empty;
                    var logFileName = string.Empty;
                    var rootFolder = string.Empty;
                    var window = p as MainScreen;
                    if (!Measuring)
                    {
                        // An empty save path falls back to Constant.FOLDER_LOGGING_PATH, and that
                        // folder is stored back into the shared settings.
                        if (string.IsNullOrEmpty(LoggingCSV.PathSaveFile))
                        {
                            LoggingCSV.PathSaveFile = Constant.FOLDER_LOGGING_PATH;

                        }
                        // The file name is Constant.FileNameLogginAuto, then a 14-digit local
                        // timestamp from year down to seconds, then ".CSV". A start in a later
                        // second gives a new file; two starts in the same second share one name,
                        // and the writer below opens in append mode.
                        logFileName = string.Format("{0}{1}.CSV", Constant.FileNameLogginAuto,
                        DateTime.Now.ToString("yyyyMMddHHmmss"));
                        urlSave = LoggingCSV.PathSaveFile;
                        // rootFolder and logFileName are kept so that the save-dialog step can
                        // delete the auto file after copying it.
                        rootFolder = urlSave;
                        urlSave += "\\" + logFileName;
                        if (!Path.HasExtension(urlSave))
                        {
                            MessageBoxView.DisplayMessageBoxOfKey("FileExportCSVNotExist", "");
                            Application.Current.Dispatcher.BeginInvoke(
                            (Action)(() =>
                            {
                                window.btnMeasure.Background = new SolidColorBrush(Colors.WhiteSmoke);
                                window.btnMeasureImg.Source =
                                (ImageSource)Application.Current.FindResource("StartDrawingImage");
                            }));
                            return;
                        }
                        // Nothing to log: the button is put back to its start look and no run
                        // begins.
                        if (LoggingCSV.ListCHArthmeticsAndCH == null || LoggingCSV.ListCHArthmeticsAndCH.Count == 0)
                        {
                            MessageBoxView.DisplayMessageBoxOfKey("ListCHArthmeticsAndCHEmty", "");
                            Application.Current.Dispatcher.BeginInvoke(
                            (Action)(() =>
                            {
                                window.btnMeasure.Background = new SolidColorBrush(Colors.WhiteSmoke);
                                window.btnMeasureImg.Source =
                                (ImageSource)Application.Current.FindResource("StartDrawingImage");
                            }));
                            return;
                        }
                        // Timer mode needs Constant.TIME_UPDATE_DATA to parse as a decimal; that
                        // value is the update interval chosen through ItemUpdateSelect.
                        if (IsCheckTimer)
                        {
                            if (Constant.TIME_UPDATE_DATA.ToString() == null || Constant.TIME_UPDATE_DATA.ToString().Length < 0)
                            {
                                MessageBoxView.DisplayMessageBoxOfKey("ValideDateNumberTexblock", "");
                                return;
                            }
                            decimal val;
                            if (!decimal.TryParse(Constant.TIME_UPDATE_DATA.ToString().Trim(), out val))
                            {
                                MessageBoxView.DisplayMessageBoxOfKey("ValideDateNumberTexblock", "");
                                return;
                            }
                        }
                        // OK mode needs a selected channel, because that channel's tolerance
                        // result decides when each row is written.
                        if (IsCheckOk && itemSelectCh_CHA == null)
                        {
                            MessageBoxView.DisplayMessageBoxOfKey("ValideDateNumberComboBoxCheckOK", "");
                            return;
                        }
                        // The button only switches to its stop look after every check has passed;
                        // a check that fails leaves Measuring false.
                        window.btnMeasure.Background = new SolidColorBrush(Colors.Red);
                        window.btnMeasureImg.Source =
                            (ImageSource)Application.Current.Resources["StopDrawingImage"];
                        Measuring = true;
                    }
                    else
                    {
                        window.btnMeasure.Background = new SolidColorBrush(Colors.WhiteSmoke);
                        window.btnMeasureImg.Source =
                            (ImageSource)Application.Current.Resources["StartDrawingImage"];
                        Measuring = false;
                    }
                    // From here on Measuring holds the new state: true starts the run, and false
                    // takes the stop path that writes key-mode rows.
                    if (Measuring)
                    {
                        try
                        {
                            // Key mode starts no worker. The wait cursor marks the run, and
                            // CommandMeasureKey adds the rows until the next click stops it.
                            if (IsCheckKey)
                            {
                                Application.Current.Dispatcher.Invoke((Action)(() =>
                                {
                                    Mouse.OverrideCursor = Cursors.Wait;
                                }));
                                return;
                            }
                            // The logging loop runs on a worker task and keeps the CSV stream open
                            // until Measuring turns false. Measuring is set from the UI thread and
                            // read here without a lock, so the loop only stops on its next pass; a
                            // restart before that pass ends it too, as a new run has begun.
                            var run = ++loggingRun;
                            var withoutAwait = Task.Factory.StartNew(() =>
                            {
                                // Opened in append mode, so an existing file with the same name is
                                // extended rather than replaced. The writer stays open for the
                                // whole run and closes when the task leaves the using blocks.
                                using (StreamWriter sw = new StreamWriter(urlSave, true))
                                {
                                    using (var writer = new CsvHelper.CsvWriter(sw, System.Globalization.CultureInfo.InvariantCulture))
                                    {
                                        Application.Current.Dispatcher.Invoke((Action)(() =>
                                        {
                                            Mouse.OverrideCursor = Cursors.Wait;
                                        }));
                                        // Row counter for this run. It starts at 0 for each run
                                        // and is passed by reference, so ExportFileLogging can
                                        // carry it from one pass to the next.
                                        var i = 0;
                                        while (Measuring && run == loggingRun)
                                        {
                                            try
                                            {
                                                // The modes are tested in the order Always, Timer,
                                                // OK, and only the first true flag acts on a pass.
                                                // The setters of the mode flags do not clear each
                                                // other.
                                                if (IsCheckAlwaysOnGet)
                                                {
                                                    caculationTolerance.ExportFileLogging(LoggingCSV, ref i, writer, null, false);
                                                    Thread.Sleep(Convert.ToInt32(Constant.TIME_LOGGING_ALWAYSONGET));
                                                }
                                                else if (IsCheckTimer)
                                                {
                                                    // Each timer pass sets the stop image on the button
                                                    // again, from the UI thread.
                                                    Application.Current.Dispatcher.BeginInvoke(
                                                    (Action)(() =>
                                                    {
                                                        window.btnMeasureImg.Source =
                                                        (ImageSource)Application.Current.FindResource("StopDrawingImage");
                                                    }));
                                                    // Timer mode keeps a fixed period: it measures the
                                                    // export time and sleeps only for the rest of
                                                    // Constant.TIME_UPDATE_DATA. With a 1000 ms period
                                                    // and an export that takes 120 ms, the task sleeps
                                                    // 880 ms; an export of 1000 ms or more starts the
                                                    // next pass at once.
                                                    var electedTimeSpan = new Stopwatch();
                                                    electedTimeSpan.Start();
                                                    caculationTolerance.ExportFileLogging(LoggingCSV, ref i, writer, null, false);
                                                    electedTimeSpan.Stop();
                                                    double electedTime = electedTimeSpan.ElapsedMilliseconds;
                                                    double timeSleepNextUpdate = Constant.TIME_UPDATE_DATA - electedTime;
                                                    if (electedTime < Constant.TIME_UPDATE_DATA)
                                                    {
                                                        Thread.Sleep(Convert.ToInt32(timeSleepNextUpdate));
                                                    }
                                                }
                                                else if (IsCheckOk && caculationTolerance.EvaluationTolerance(itemSelectCh_CHA)
                                                    .Equals(UtilityLogging.CheckToleranceOK))
                                                {
                                                    // Reached only when the selected channel's tolerance
                                                    // judgement equals CheckToleranceOK. That row is
                                                    // written with the channel passed in, and the task
                                                    // then sleeps one update period. With any other
                                                    // judgement nothing is written and the loop tests
                                                    // again at once.
                                                    caculationTolerance.ExportFileLogging(LoggingCSV, ref i, writer, itemSelectCh_CHA, false);
                                                    Thread.Sleep(Convert.ToInt32(Constant.TIME_UPDATE_DATA));
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failed pass is logged and the loop goes on, so
                                                // one bad read does not end the run.
                                                _logger.Error(ex.Message);
                                            }
                                        }
                                        // A run replaced by a restart leaves its file in the
                                        // logging folder and the buttons to the new run.
                                        if (run != loggingRun)
                                        {
                                            return;
                                        }
                                        // From here the run is over because Measuring turned
                                        // false, and the wait cursor is cleared on the UI thread.
                                        Application.Current.Dispatcher.Invoke((Action)(() =>
                                        {
                                            Mouse.OverrideCursor = null;
                                        }));
                                        // With the save method SpecifyMeasurementCompleted, the
                                        // user picks where the finished log goes. The auto file is
                                        // copied there, overwriting any file of that name, and is
                                        // then deleted. If the dialog is cancelled, the auto file
                                        // stays in the logging folder. The dialog runs on the UI
                                        // thread through BeginInvoke while the worker returns.
                                        if (LoggingCSV.GetTypeSaveMethod == UtilityLogging.TypeSaveMethod.SpecifyMeasurementCompleted)
                                        {
                                            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                            {
                                                try
                                                {
                                                    System.Windows.Forms.SaveFileDialog sf = new System.Windows.Forms.SaveFileDialog();
                                                    sf.Filter = "CSV file (.csv)|*.csv| All Files (.)|*.*";
                                                    if (sf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                                    {
                                                        File.Copy(urlSave, sf.FileName, true);
                                                        if (!string.IsNullOrEmpty(logFileName) && File.Exists((Path.Combine(rootFolder, logFileName))))
                                                        {
                                                            File.Delete(Path.Combine(rootFolder, logFileName));
                                                        }
                                                        window.btnMeasure.Background = new SolidColorBrush(Colors.WhiteSmoke);
                                                        window.btnMeasureImg.Source =
                                                        (ImageSource)Application.Current.Resources["StartDrawingImage"];
                                                        Measuring = false;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // If the copy or the delete fails, the error is
                                                    // logged and the button is still put back to its
                                                    // start look.
                                                    _logger.Error("LogginFile " + ex.Message);
                                                    window.btnMeasure.Background =
                                                    new SolidColorBrush(Colors.WhiteSmoke);
                                                    window.btnMeasureImg.Source =
                                                    (ImageSource)Application.Current.Resources["StartDrawingImage"];
                                                    Measuring = false;
                                                }
                                            }));
                                            return;
                                        }
                                        // Any other save method leaves the auto file where it is
                                        // and only restores the button.
                                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                        {
                                            window.btnMeasure.Background = new SolidColorBrush(Colors.WhiteSmoke);
                                            window.btnMeasureImg.Source =
                                            (ImageSource)Application.Current.Resources["StartDrawingImage"];
                                            Measuring = false;
                                        }));
                                        return;
                                    }
                                }

                            });
                        }
                        catch (Exception ex)
                        {
                            // Reached if starting the worker task throws; the run is undone so
                            // that the button and Measuring agree again.
                            window.btnMeasure.Background = new SolidColorBrush(Colors.WhiteSmoke);
                            window.btnMeasureImg.Source =
                                (ImageSource)Application.Current.Resources["StartDrawingImage"];
                            Measuring = false;
                            _logger.Error("CommandMeasure " + ex.Message);
                        }
                    }
                    else
                    {
                        // Stop path: the wait cursor set at start is cleared in every mode.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            Mouse.OverrideCursor = null;
                        }));
                        // Key-mode flush on stop: nothing is written unless at least one key press
                        // succeeded while measuring. The buffered list is cleared once written, so
                        // only rows that could not be written carry over to the next stop.
                        if (IsCheckKey)
                        {
                            if (inputCheckKey)
                            {
                                if (caculationTolerance.ListExportCSVByCheckKey != null)
                                {
                                    try
                                    {
                                        // A new timestamped name is built at stop time, so the
                                        // key-mode file is named for when measuring ended, not
                                        // when it began.
                                        logFileName = string.Format("{0}{1}.CSV", Constant.FileNameLogginAuto,
                                        DateTime.Now.ToString("yyyyMMddHHmmss"));
                                        urlSave = LoggingCSV.PathSaveFile;
                                        rootFolder = urlSave;
                                        urlSave += "\\" + logFileName;
                                        if (!Path.HasExtension(urlSave))
                                        {
                                            MessageBoxView.DisplayMessageBoxOfKey("FileExportCSVNotExist", "");
                                            Application.Current.Dispatcher.BeginInvoke(
                                            (Action)(() =>
                                            {
                                                window.btnMeasure.Background = new SolidColorBrush(Colors.WhiteSmoke);
                                                window.btnMeasureImg.Source =
                                                (ImageSource)Application.Current.FindResource("StartDrawingImage");
                                            }));
                                            return;
                                        }
                                        // Append mode again; each collected record is written,
                                        // ended and flushed one at a time.
                                        using (StreamWriter sw = new StreamWriter(urlSave, true))
                                        {
                                            using (var writer = new CsvHelper.CsvWriter(sw, System.Globalization.CultureInfo.InvariantCulture))
                                            {
                                                foreach (var csv in caculationTolerance.ListExportCSVByCheckKey)
                                                {
                                                    writer.WriteRecord(csv);
                                                    writer.NextRecord();
                                                    writer.Flush();
                                                }

                                                // This handler runs on the UI thread, because it
                                                // sets the button directly. The BeginInvoke below
                                                // therefore queues the dialog until after the
                                                // handler returns, and by then the using blocks have
                                                // closed the file that gets copied.
                                                if (LoggingCSV.GetTypeSaveMethod == UtilityLogging.TypeSaveMethod.SpecifyMeasurementCompleted)
                                                {
                                                    try
                                                    {
                                                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                                        {
                                                            System.Windows.Forms.SaveFileDialog sf = new System.Windows.Forms.SaveFileDialog();
                                                            sf.Filter =
                                                                "CSV file (.csv)|*.csv| All Files (.)|*.*";
                                                            if (sf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                                            {
                                                                File.Copy(urlSave, sf.FileName, true);
                                                                if (
                                                                    !string.IsNullOrEmpty(logFileName) &&
                                                                    File.Exists(Path.Combine(rootFolder, logFileName)))
                                                                {
                                                                    File.Delete(Path.Combine(rootFolder, logFileName));
                                                                }
                                                            }
                                                        }));
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        _logger.Error("ListExportCSVByCheckKey " + ex.Message);
                                                    }
                                                }

                                            }
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Error("ListExportCSVByCheckKey " + ex.Message);
                                        return;
                                    }
                                }
                                inputCheckKey = false;
                                caculationTolerance.ListExportCSVByCheckKey.Clear();
                            }
                        }
                    }
                }
            });

            #endregion

            #region Add arithmetic

            // Adds an arithmetic channel through the CH setting dialog, up to 16 entries. The
            // dialog gets the shared list and a null item, and it is registered with
            // ObjectListData before it is shown modally.
            CommandAddCaculationCh = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    try
                    {
                        if (ListArthmeticCHSetting.Count < 16)
                        {
                            var tmpCHAritmeticSettingDialog = new View.CHSettingDialog(ListArthmeticCHSetting, null);
                            ObjectListData.AddChAritmeticSettingDialogOpen(tmpCHAritmeticSettingDialog);
                            tmpCHAritmeticSettingDialog.ShowDialog();
                        }
                        else
                        {
                            MessageBoxView.DisplayMessageBoxOfKey("ListCHArithmeticFull", "");
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("CommandAddCaculationCh " + ex.Message);
                    }
                }
            });

            #endregion Add arithmetic

            #region Edit arithmetic

            // Edit expects the ListView as its parameter and opens the same dialog with the
            // selected arithmetic channel. With nothing selected a warning is shown, and an empty
            // list does nothing.
            CommandEditCaculationCh = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    try
                    {
                        if (ListArthmeticCHSetting.Count > 0)
                        {
                            var selectedItem = (p as ListView).SelectedItem as CHArithmetic;
                            if (selectedItem != null)
                            {
                                var tmpCHAritmeticSettingDialog = new View.CHSettingDialog(ListArthmeticCHSetting,
                                    selectedItem);
                                ObjectListData.AddChAritmeticSettingDialogOpen(tmpCHAritmeticSettingDialog);
                                tmpCHAritmeticSettingDialog.ShowDialog();
                            }
                            else
                            {
                                MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "ArithmeticEditMessage"), "",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("CommandEditCaculationCh " + ex.Message);
                    }
                }
            });

            #endregion Edit arithmetic

            #region Delete arithmetic

            // Delete asks for confirmation, then removes the selected channel from the settings
            // list and queues it for the calculation task. It also drops the first entry with the
            // same ID from the combined channel list and rewrites ArithmeticsSetting.xml from the
            // channels that are left.
            CommandDeleteCaculationCh = new RelayCommand<object>(p => true, p =>
            {
                if (p != null)
                {
                    try
                    {
                        if (ListArthmeticCHSetting.Count > 0)
                        {
                            var selectedItem = (p as ListView).SelectedItem as CHArithmetic;
                            if (selectedItem != null)
                            {
                                var selectedIndex = (p as ListView).SelectedIndex;
                                var message = MessageBoxView.GetMessageOfKey(string.Empty, "ArithmeticDoDeleteMessage")
                                    .Replace("{0}", selectedItem.NameDisplayAndId);
                                // MessageBoxManager is registered only around this Show call, so
                                // the OK and Cancel captions apply to this box alone.
                                MessageBoxManager.OK = "OK";
                                MessageBoxManager.Cancel = "Cancel";
                                MessageBoxManager.Register();
                                var result = MessageBox.Show(message, "", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                                MessageBoxManager.Unregister();
                                if (result == MessageBoxResult.OK)
                                {
                                    // Removal uses the ListView's SelectedIndex, so the view must
                                    // list the entries in the same order as
                                    // ListArthmeticCHSetting.
                                    ListArthmeticCHSetting.RemoveAt(selectedIndex);
                                    lock (ListArthmeticCHDelete)
                                    {
                                        ListArthmeticCHDelete.Add(selectedItem);
                                    }
                                    // Stops at the first match on ID_IFEJForCH, so at most one
                                    // entry leaves the combined list.
                                    for (var i = 0; i < listChAndCHArithmetics.Count; i++)
                                    {
                                        if (listChAndCHArithmetics[i].ID_IFEJForCH.Equals(selectedItem.ID_IFEJForCH))
                                        {
                                            lock (listChAndCHArithmetics)
                                            {
                                                listChAndCHArithmetics.RemoveAt(i);
                                                break;
                                            }
                                        }
                                    }
                                    // The XML file is rebuilt from the whole remaining list rather
                                    // than edited, and the stored settings are then reloaded from
                                    // it.
                                    var xmlAritmeticsSetting = new XmlAritmeticsSetting();
                                    xmlAritmeticsSetting.Arithmetics = new List<XmlCHArithmetic>();
                                    foreach (var arithmeticsSetting in ListArthmeticCHSetting)
                                    {
                                        xmlAritmeticsSetting.Arithmetics.Add(DataExtensionConverter.ConvertToXmlCHArithmetic(
                                            arithmeticsSetting, false));
                                    }
                                    XMLHelper.Instance.WriteGenericDataToXml<XmlAritmeticsSetting>(xmlAritmeticsSetting,
                                    XmlConstant.FOLDER_ARITHMETICS_SETTING_PATH, "ArithmeticsSetting.xml");
                                    XMLHelper.Instance.GetArithmeticsSettingListFromXmlData();
                                    MessageBoxView.DisplayMessageBoxOfKey("ArithmeticDeleteSuccessMessage", "");
                                }
                            }
                            else
                            {
                                MessageBoxView.DisplayMessageBoxOfKey("ArithmeticSelectToDeleteMessage", "");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("CommandDeleteCaculationCh " + ex.Message);
                    }
                }
            });

            #endregion Delete arithmetic

            #region SaveTemplate

            // The three template commands delegate to the methods in the Template region below.
            CommandAddTemplate = new RelayCommand<object>(p => true, AddTemplate);

            #endregion SaveTemplate

            #region EditTemplate

            CommandEditTemplate = new RelayCommand<object>(p => true, EditTemplate);

            #endregion EditTemplate

            #region DeleteTemplate

            CommandDeleteTemplate = new RelayCommand<object>(p => true, DeleteTemplate);

            #endregion DeleteTemplate
        }

        /// <summary>
        /// Removes a deleted arithmetic channel's ID from each of the four logging name blocks and
        /// rebuilds their commas. Each block loses all its commas, then every occurrence of the ID,
        /// and then gets a comma before every fourth character. Example: "AAAA,BBBB,CCCC" without
        /// "BBBB" becomes "AAAACCCC" (length 8), and at i = 4 a comma goes in at index 4, giving
        /// "AAAA,CCCC". Any error is logged.
        /// </summary>
        private void DeleteNameBlock(CHArithmetic cHArithmeticDelete, LoggingCSV loggingCSV)
        {
            try
            {
                if (cHArithmeticDelete == null || loggingCSV == null)
                {
                    return;
                }

                if (loggingCSV.NameBlock1 != null)
                {
                    int offset = 0;
                    // StringBuilder.Replace and Insert change the block in place.
                    loggingCSV.NameBlock1.Replace(",", "");
                    loggingCSV.NameBlock1.Replace(cHArithmeticDelete.ID_IFEJForCH, "");
                    int length = loggingCSV.NameBlock1.Length;
                    for (int i = 0; i < length; i++)
                    {
                        // A block of exactly four characters holds one group and gets no comma; an
                        // empty block skips the loop and stays empty.
                        if (loggingCSV.NameBlock1.Length == 4)
                        {
                            break;
                        }
                        if (i == 0 || (i % 4) != 0)
                        {
                            continue;
                        }
                        // Each insert shifts the later text right by one, so offset adds the
                        // commas already placed. With twelve characters the commas go in at index
                        // 4 and then at index 9.
                        loggingCSV.NameBlock1.Insert(i + offset, ",");
                        offset++;
                    }
                }
                // Blocks 2 to 4 get the same rebuild as block 1.
                if (loggingCSV.NameBlock2 != null)
                {
                    int offset = 0;
                    loggingCSV.NameBlock2.Replace(",", "");
                    loggingCSV.NameBlock2.Replace(cHArithmeticDelete.ID_IFEJForCH, "");
                    int length = loggingCSV.NameBlock2.Length;
                    for (int i = 0; i < length; i++)
                    {
                        if (loggingCSV.NameBlock2.Length == 4)
                        {
                            break;
                        }
                        if (i == 0 || (i % 4) != 0)
                        {
                            continue;
                        }
                        loggingCSV.NameBlock2.Insert(i + offset, ",");
                        offset++;
                    }
                }
                if (loggingCSV.NameBlock3 != null)
                {
                    int offset = 0;
                    loggingCSV.NameBlock3.Replace(",", "");
                    loggingCSV.NameBlock3.Replace(cHArithmeticDelete.ID_IFEJForCH, "");
                    int length = loggingCSV.NameBlock3.Length;
                    for (int i = 0; i < length; i++)
                    {
                        if (loggingCSV.NameBlock3.Length == 4)
                        {
                            break;
                        }
                        if (i == 0 || (i % 4) != 0)
                        {
                            continue;
                        }
                        loggingCSV.NameBlock3.Insert(i + offset, ",");
                        offset++;
                    }
                }
                if (loggingCSV.NameBlock4 != null)
                {
                    int offset = 0;
                    loggingCSV.NameBlock4.Replace(",", "");
                    loggingCSV.NameBlock4.Replace(cHArithmeticDelete.ID_IFEJForCH, "");
                    int length = loggingCSV.NameBlock4.Length;
                    for (int i = 0; i < length; i++)
                    {
                        if (loggingCSV.NameBlock4.Length == 4)
                        {
                            break;
                        }
                        if (i == 0 || (i % 4) != 0)
                        {
                            continue;
                        }
                        loggingCSV.NameBlock4.Insert(i + offset, ",");
                        offset++;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("DeleteNameBlock " + ex.Message);
            }
        }
        /// <summary>
        /// Starts one background task that loops without end. About every 5 ms it first settles the
        /// queued deletions, then recomputes each arithmetic channel through
        /// Utility.CaculationValueCHArithmetic. LoggingCSV.Instance is read once, before the task
        /// starts, for the name block cleanup. InitData calls this only while the static arithmetic
        /// list is still unset.
        /// </summary>
        private void StartCaculationCHA()
        {
            LoggingCSV loggingCSV;
            try
            {
                loggingCSV = LoggingCSV.Instance;
                var calculationTask = new Task(() =>
                {
                    while (true)
                    {
                        try
                        {
                            if (ListArthmeticCHDelete != null)
                            {
                                // Locked as the delete command adds to it from the UI thread.
                                lock (ListArthmeticCHDelete)
                                {
                                    foreach (var cHArithmeticDelete in ListArthmeticCHDelete)
                                    {
                                        // A deleted channel is left with "No CH" as its value and
                                        // an empty name and peak mode, so anything still holding
                                        // it no longer carries its old name or value.
                                        cHArithmeticDelete.ValueCount = "No CH";
                                        cHArithmeticDelete.Name = string.Empty;
                                        cHArithmeticDelete.Peakmode = string.Empty;
                                        DeleteNameBlock(cHArithmeticDelete, loggingCSV);
                                    }
                                    ListArthmeticCHDelete.Clear();
                                }
                            }
                            if (ListArthmeticCHSetting != null && ListArthmeticCHSetting.Count > 0)
                            {
                                foreach (var chDataSetting in ListArthmeticCHSetting)
                                {
                                    try
                                    {
                                        // Each channel is computed inside its own try, so one
                                        // failing channel does not stop the others.
                                        Utility.CaculationValueCHArithmetic(chDataSetting);
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Error(ex.Message);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Error("StartCaculationCHA " + ex.Message);
                        }
                        Thread.Sleep(5);
                    }
                });

                calculationTask.Start();
            }
            catch (Exception ex)
            {
                _logger.Error("StartCaculationCHA " + ex.Message);
            }
        }

        /// <summary>
        /// Static arithmetic channel list shared by all instances. GetListArithmeticSetting fills
        /// it, and GetListArithmeticCh makes the instance property point at it.
        /// </summary>
        public static ObservableCollection<CHArithmetic> listCHArithmeticsSetting
        {
            get
            {
                return _listCHArithmeticsSetting;
            }
            set
            {
                _listCHArithmeticsSetting = value;
            }
        }

        #endregion Define Command TOP dislay

        #region Function

        /// <summary>
        /// Disconnects every listed module that has a serial port, calls MainThreadHandle.Arbort
        /// for each listed module and closes the window. The finally block ends the process with
        /// Environment.Exit whether or not those steps threw.
        /// </summary>
        private void ExitApplication(MainScreen mainWindow)
        {
            try
            {
                foreach (var moduleIfConnect in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    if (moduleIfConnect is null) continue;
                    if (moduleIfConnect.SerialPort != null)
                    {
                        Utility.DisConnectModuleIF(moduleIfConnect, false, true);
                    }
                }
                foreach (var moduleIfConnect in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    MainThreadHandle.Arbort(moduleIfConnect);
                }
                mainWindow.Close();
            }
            catch (Exception ex)
            {
                _logger.Error("ExitApplication " + ex.Message);
            }
            finally
            {
                Environment.Exit(Environment.ExitCode);
            }
        }

        /// <summary>
        /// Returns false for a null module, and also when ThreadCheckUSB lists no modules, in which
        /// case it shows the module-missing message with the serial number. Errors are logged and
        /// also give false. The menu command handlers below call this before they act.
        /// </summary>
        protected bool CheckCountListModuleIF(ModuleIF moduleIF)
        {
            try
            {
                if (moduleIF == null)
                {
                    return false;
                }

                if (ThreadCheckUSB.GetlistModuleIFConnect().Count <= 0)
                {
                    MessageBoxView.DisplayMessageBoxOfKey("MainScreenModuleNotExist", moduleIF.ISerialNo);
                    return false;
                }

                if ((from m in ThreadCheckUSB.GetlistModuleIFConnect()
                     select m.ISerialNo.Equals(moduleIF.ISerialNo)) == null)
                {
                    MessageBoxView.DisplayMessageBoxOfKey("MainScreenModuleNotExist", moduleIF.ISerialNo);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("CheckCountListModuleIF " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Retitles the open sub-windows after a language change. A title found in one of the
        /// Constant title tables is replaced by the matching resource string of the current
        /// language. The content of each sub-window is then localized again and the window menu is
        /// refreshed.
        /// </summary>
        private void switchLanguageSubWindows(MainScreen window)
        {
            var resourceLang = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
            var i = 0;
            while (i < window.ParentWindows.Container.Children.Count)
            {
                if (Utility.CheckTable(window.ParentWindows.Container.Children[i].Title, Constant.COUNTER_TABLE, true))
                {
                    window.ParentWindows.Container.Children[i].Title = resourceLang["248_SubWindow_02"].ToString();
                }
                else if (Utility.CheckTable(window.ParentWindows.Container.Children[i].Title, Constant.METER_TABLE,
                    true))
                {
                    window.ParentWindows.Container.Children[i].Title = resourceLang["249_SubWindow_02"].ToString();
                }
                else if (Utility.CheckTable(window.ParentWindows.Container.Children[i].Title, Constant.CHART_TABLE,
                    true))
                {
                    window.ParentWindows.Container.Children[i].Title = resourceLang["250_SubWindow_02"].ToString();
                }
                else if (Utility.CheckTable(window.ParentWindows.Container.Children[i].Title, Constant.TJ_TABLE, true))
                {
                    window.ParentWindows.Container.Children[i].Title = resourceLang["232_OutputSettingDialog_06"].ToString();
                }
                else if (Utility.CheckTable(window.ParentWindows.Container.Children[i].Title, Constant.TJS_TABLE, true))
                {
                    window.ParentWindows.Container.Children[i].Title =
                        resourceLang["296_SubWindowTolerance_15"].ToString();
                }
                else if (Utility.CheckTable(window.ParentWindows.Container.Children[i].Title, Constant.CS_TABLE, true))
                {
                    window.ParentWindows.Container.Children[i].Title = resourceLang["251_SubWindow_04"].ToString();
                }
                // The TJS check runs again with false as the last argument. On a match, the title
                // is rebuilt from the resource string plus the text after the first hyphen. For
                // example, a title "X-3" becomes the localized name plus "-3", while "X-3-4" keeps
                // only "-3".
                if (Utility.CheckTable(window.ParentWindows.Container.Children[i].Title, Constant.TJS_TABLE, false))
                {
                    string batch = "";
                    var batchs = window.ParentWindows.Container.Children[i].Title.Split('-');
                    if (batchs != null && batchs.Length > 1) { batch = "-" + batchs[1]; }
                    window.ParentWindows.Container.Children[i].Title =
                        resourceLang["296_SubWindowTolerance_15"].ToString() + batch;
                }
                // The menu refresh runs once for each child, so the menu picks up every new title.
                window.ParentWindows.Menu_RefreshWindows();
                XmlLocalizationUtil.SwitchLanguageDefault(
                    (UserControl)window.ParentWindows.Container.Children[i].Content);
                i++;
            }
        }

        /// <summary>
        /// Adds to the static list every arithmetic channel from the loaded XML settings whose
        /// ID_IFEJForCH is not in it yet, then sorts the list, all while holding a lock on the
        /// list. Repeated calls therefore add only new IDs. Returns the list, or null if anything
        /// threw.
        /// </summary>
        public ObservableCollection<CHArithmetic> GetListArithmeticSetting()
        {
            try
            {
                lock (listCHArithmeticsSetting)
                {
                    foreach (var xmlAritmeticsSetting in XmlStaticData.XmlModuleIFArithmeticsSettingList)
                    {
                        if (xmlAritmeticsSetting.Arithmetics != null)
                        {
                            foreach (var xmlArithmetics in xmlAritmeticsSetting.Arithmetics)
                            {


                                var isExists = false;
                                foreach (var arithmeticsSetting in listCHArithmeticsSetting)
                                {
                                    if (arithmeticsSetting.ID_IFEJForCH == xmlArithmetics.ID_IFEJForCH)
                                    {
                                        isExists = true;
                                    }
                                }

                                if (!isExists)
                                {
                                    listCHArithmeticsSetting.Add(DataExtensionConverter.ConvertToCHArithmetic(xmlArithmetics, false));
                                }
                            }
                        }
                    }
                    Utility.SortObservableCollection(listCHArithmeticsSetting);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("GetListArithmeticSetting " + ex.Message);
                return null;
            }
            return listCHArithmeticsSetting;
        }

        /// <summary>
        /// Rebuilds the static combined list on the UI thread. It is cleared, then filled with
        /// every channel of every EJ counter of every listed module, then with every arithmetic
        /// channel. Invoke waits for the rebuild, so the list returned is complete. Returns null
        /// when the list is unset or an error occurs.
        /// </summary>
        public static ObservableCollection<CH> GetListCHAndArithmetic()
        {
            try
            {
                if (listChAndCHArithmetics == null) return null;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    lock (listChAndCHArithmetics)
                    {
                        if (listChAndCHArithmetics != null)
                        {
                            listChAndCHArithmetics.Clear();
                        }
                        foreach (var moduleIF in ThreadCheckUSB.GetlistModuleIFConnect())
                        {
                            if (moduleIF != null)
                            {
                                if (moduleIF.ListEJCounter != null)
                                {
                                    foreach (var ejCounter in moduleIF.ListEJCounter)
                                    {
                                        if (ejCounter.ListCH != null)
                                        {
                                            foreach (var ch in ejCounter.ListCH)
                                            {
                                                listChAndCHArithmetics.Add(ch);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (listCHArithmeticsSetting != null)
                        {
                            foreach (var ch in listCHArithmeticsSetting)
                            {
                                listChAndCHArithmetics.Add(ch);
                            }
                        }
                    }
                });

                return listChAndCHArithmetics;
            }
            catch (Exception ex)
            {
                _logger.Error("GetListCHAndArithmetic " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Adds a newly connected module's channels to the combined list on the UI thread. The
        /// whole scan stops at the first channel whose non-empty ID is already listed, so the
        /// channels after it are not added. Channels with an empty ID are added without any check.
        /// </summary>
        public static void AddCHToList(ModuleIF moduleIF)
        {
            try
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    lock (listChAndCHArithmetics)
                    {
                        if (moduleIF != null)
                        {
                            foreach (var ej in moduleIF.ListEJCounter)
                            {
                                foreach (var ch in ej.ListCH)
                                {
                                    for (var i = 0; i < listChAndCHArithmetics.Count; i++)
                                    {
                                        if (!string.IsNullOrEmpty(ch.ID_IFEJForCH) && ch.ID_IFEJForCH.Equals(listChAndCHArithmetics[i].ID_IFEJForCH))
                                        {
                                            return;
                                        }
                                    }

                                    listChAndCHArithmetics.Add(ch);
                                }
                            }
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                _logger.Error("AddCHToList" + ex.Message);
            }
        }

        #endregion Function

        #region Properties

        #region StopConnect

        public ObservableCollection<ModuleIF> List
        {
            get
            {
                return _List;
            }
            set
            {
                _List = value;
                OnPropertyChanged("List");
            }
        }

        #endregion StopConnect

        public ObservableCollection<MenuItemViewModel> WidgetMenuItems
        {
            get { return _widgetMenuItems; }
        }

        /// <summary>
        /// Get the VCPDisconnectCommand, for disconnecting from the VCP.
        /// </summary>
        public ICommand VCPDisconnectCommand
        {
            // Each command is created the first time it is read and then reused; RelayCommand gets
            // null as its canExecute.
            get
            {
                if (CommandVCPDisconnect == null)
                {
                    CommandVCPDisconnect = new RelayCommand<ModuleIF>(null,
                        VCPDisconnectCommandExecuted);
                }

                return CommandVCPDisconnect;
            }
        }

        /// <summary>
        /// Get the IFUnitSettingCommand, for showing the dialog of IF setting.
        /// </summary>
        public ICommand IFUnitSettingCommand
        {
            get
            {
                if (CommandIfUnitSetting == null)
                {
                    CommandIfUnitSetting = new RelayCommand<ModuleIF>(null,
                        IFUnitSettingCommandExecuted);
                }

                return CommandIfUnitSetting;
            }
        }

        /// <summary>
        /// Get the StopConnectingCommand.
        /// </summary>
        public ICommand StopConnectingCommand
        {
            get
            {
                if (CommandStopConnecting == null)
                {
                    CommandStopConnecting = new RelayCommand<ModuleIF>(null,
                        StopConnectingCommandExecuted);
                }

                return CommandStopConnecting;
            }
        }

        /// <summary>
        /// Get the VCPConnectCommand.
        /// </summary>
        public ICommand VCPConnectCommand
        {
            get
            {
                if (CommandVCPConnect == null)
                {
                    CommandVCPConnect = new RelayCommand<ModuleIF>(null,
                        VCPConnectCommandExecuted);
                }

                return CommandVCPConnect;
            }
        }

        /// <summary>
        /// Rebuilds the module's context menu for its connection state and returns whether any item
        /// was added. When connected: the IF unit setting item, then the EJ items and a disconnect
        /// item if the module has EJ counters. When disconnected: a connect item. While still
        /// connecting: a stop item. Any other state leaves the menu empty and returns false.
        /// </summary>
        [Obsolete]
        public bool CalculateWidgetContextMenu(ModuleIF moduleIF)
        {
            try
            {
                // The menu is cleared before the null check, so a null module leaves it empty.
                WidgetMenuItems.Clear();
                var resource = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);
                if (moduleIF == null)
                {
                    return false;
                }
                switch (moduleIF.StatusConnectComPort)
                {
                    case Utility.StatusConnectComPort.ConnectedComport:

                        // With Name "Unit1" the label becomes the resource text plus " : Unit1";
                        // with no name it gets a single space.
                        string name = moduleIF.Name != null && moduleIF.Name.Length > 0 ? " : " + moduleIF.Name : " ";
                        WidgetMenuItems.Add(new MenuItemViewModel(resource["016_MainScreen_IFUnit_03"].ToString() + name, IFUnitSettingCommand));
                        // A null item goes between the groups of the menu.
                        WidgetMenuItems.Add(null);

                        if (moduleIF != null && moduleIF.ListEJCounter != null)
                        {
                            var menuItemCommandEjSetting = new MenuItemCommandEJSetting();
                            menuItemCommandEjSetting.DenfineCommandEJSetting(moduleIF, WidgetMenuItems,
                                resource);
                            WidgetMenuItems.Add(null);
                            WidgetMenuItems.Add(new MenuItemViewModel(resource["018_MainScreen_IFUnit_05"].ToString(),
                                VCPDisconnectCommand));
                        }
                        break;

                    case Utility.StatusConnectComPort.DisConnected:
                        WidgetMenuItems.Add(new MenuItemViewModel(resource["019_MainScreen_IFUnit_06"].ToString(),
                            VCPConnectCommand));

                        break;

                    case Utility.StatusConnectComPort.NotConnectedyet:
                        WidgetMenuItems.Add(new MenuItemViewModel(resource["021_MainScreen_IFUnit_08"].ToString(),
                            StopConnectingCommand));
                        break;
                }
                return WidgetMenuItems.Count > 0;
            }
            catch (Exception ex)
            {
                _logger.Error("CalculateWidgetContextMenu " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Execute the VCPDisconnectCommand, based on the clicked menu item.
        /// </summary>
        private void VCPDisconnectCommandExecuted(ModuleIF moduleIF)
        {
            try
            {
                if (!CheckCountListModuleIF(moduleIF))
                {
                    return;
                }
                // Only an open port is disconnected; a closed port is left as it is.
                if (moduleIF != null && moduleIF.SerialPort != null && moduleIF.SerialPort.IsOpen)
                {
                    Utility.DisConnectModuleIF(moduleIF, false, false);
                }
            }
            catch (Exception ex)
            {
                MessageBoxView.DisplayMessageBoxOfKey("MainScreenVCPCloseConnectError", "");
                _logger.Error("VCPDisconnectCommandExecuted " + ex.Message);
            }
        }

        /// <summary>
        /// Execute the IFUnitSettingCommand, based on the clicked menu item.
        /// </summary>
        private void IFUnitSettingCommandExecuted(ModuleIF moduleIF)
        {
            try
            {
                if (!CheckCountListModuleIF(moduleIF))
                {
                    return;
                }
                // Set before the dialog is created, so the dialog can read which module it works
                // on.
                moduleIFCurrent = moduleIF;
                var ifUnitSettingDialog = new View.IFUnitSettingDialog();
                ifUnitSettingDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error("IFUnitSettingCommandExecuted " + ex.Message);
            }
        }

        /// <summary>
        /// Execute the StopConnectingCommand, based on the clicked menu item.
        /// </summary>
        private void StopConnectingCommandExecuted(ModuleIF moduleIF)
        {
            try
            {
                if (!CheckCountListModuleIF(moduleIF))
                {
                    return;
                }
                // Unlike disconnect, this does not require the port to be open, so a connection
                // still being set up can be dropped.
                if (moduleIF != null && moduleIF.SerialPort != null)
                {
                    Utility.DisConnectModuleIF(moduleIF, false, false);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("StopConnectingCommandExecuted " + ex.Message);
            }
        }

        /// <summary>
        /// Execute the VCPConnectCommand, based on the clicked menu item.
        /// </summary>
        private void VCPConnectCommandExecuted(ModuleIF moduleIF)
        {
            try
            {
                if (!CheckCountListModuleIF(moduleIF))
                {
                    return;
                }
                // The connection goes ahead only while ThreadCheckUSB lists 8 or fewer modules;
                // with 9 or more the click does nothing and shows nothing. The module's pending
                // commands are cleared before a new handler is created for it.
                if (ThreadCheckUSB.GetlistModuleIFConnect().Count <= 8)
                {
                    moduleIF.QueueCommandInfo.Clear();
                    MainThreadHandle.Instance.CreateNewIF(moduleIF);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("VCPConnectCommandExecuted " + ex.Message);
            }
        }

        public ObservableCollection<CHArithmetic> ListArthmeticCHSetting
        {
            get
            {
                return _ListArthmeticCHSetting;
            }
            set
            {
                _ListArthmeticCHSetting = value;
                OnPropertyChanged("ListArthmeticCHSetting");
            }
        }

        public ICommand CommandAddCaculationCh { get; set; }
        public ICommand CommandEditCaculationCh { get; set; }
        public ICommand CommandDeleteCaculationCh { get; set; }

        #region Define ListCaculations

        /// <summary>
        /// Fills the static arithmetic list from the XML settings and then makes the instance
        /// property refer to that same collection. From then on the delete command, the calculation
        /// task and other readers of the static list all see one list. If the property already
        /// refers to the static list, the Clear empties it before the refill.
        /// </summary>
        private void GetListArithmeticCh()
        {
            try
            {
                if (ListArthmeticCHSetting == null)
                {
                    ListArthmeticCHSetting = new ObservableCollection<CHArithmetic>();
                }
                else
                {
                    ListArthmeticCHSetting.Clear();
                }

                GetListArithmeticSetting();
                ListArthmeticCHSetting = listCHArithmeticsSetting;
            }
            catch (Exception ex)
            {
                _logger.Error("GetListArithmeticCh " + ex.Message);
            }
        }

        #endregion Define ListCaculations

        #region Define Timing

        /// <summary>
        /// Each mode setter writes a static copy for SaveSetting. The setters do not clear the
        /// other modes, and the measure loop tests Always before Timer and OK.
        /// </summary>
        public bool IsCheckAlwaysOnGet
        {
            get
            {
                return _IsCheckAlwaysOnGet;
            }
            set
            {
                _IsCheckAlwaysOnGet = value;
                OnPropertyChanged("IsCheckAlwaysOnGet");
                isCheckAlwaysLogging = _IsCheckAlwaysOnGet;
            }
        }

        /// <summary>
        /// Also enables the timer controls exactly while timer mode is checked.
        /// </summary>
        public bool IsCheckTimer
        {
            get
            {
                return _IsCheckTimer;
            }

            set
            {
                _IsCheckTimer = value;
                if (_IsCheckTimer)
                {
                    IsEnabledCheckTime = true;
                }
                else
                {
                    IsEnabledCheckTime = false;
                }
                isChecktimerLogging = _IsCheckTimer;
                OnPropertyChanged("IsCheckTimer");
            }
        }

        /// <summary>
        /// The text is copied to the static TimeLogging on every change.
        /// </summary>
        public string TxtTimer
        {
            get
            {
                return _TxtTimer;
            }
            set
            {
                _TxtTimer = value;
                TimeLogging = _TxtTimer;
                OnPropertyChanged("TxtTimer");
            }
        }

        /// <summary>
        /// Also enables the key controls exactly while key mode is checked.
        /// </summary>
        public bool IsCheckKey
        {
            get
            {
                return _IsCheckKey;
            }
            set
            {
                _IsCheckKey = value;
                if (_IsCheckKey)
                {
                    IsEnabledCheckKey = true;
                }
                else
                {
                    IsEnabledCheckKey = false;
                }
                isCheckKeyLogging = _IsCheckKey;
                OnPropertyChanged("IsCheckKey");
            }
        }

        /// <summary>
        /// Also writes IsEnabledCheckOK, which the Measuring setter writes as well.
        /// </summary>
        public bool IsCheckOk
        {
            get
            {
                return _IsCheckOk;
            }
            set
            {
                _IsCheckOk = value;
                if (_IsCheckOk)
                {
                    IsEnabledCheckOK = true;
                }
                else
                {
                    IsEnabledCheckOK = false;
                }
                isCheckOKLogging = _IsCheckOk;
                OnPropertyChanged("IsCheckOk");
            }
        }

        /// <summary>
        /// The channel that OK-mode logging judges; SaveSetting stores the ID of its static copy.
        /// </summary>
        public CH itemSelectCh_CHA
        {
            get
            {
                return _itemSelectCh_CHA;
            }
            set
            {
                _itemSelectCh_CHA = value;
                OnPropertyChanged("itemSelectCh_CHA");
                stitemSelectCh_CHA = _itemSelectCh_CHA;
            }
        }

        public ObservableCollection<CH> ListChAndArthmeticCH
        {
            get
            {
                return _ListChAndArthmeticCH;
            }

            set
            {
                _ListChAndArthmeticCH = value;
                OnPropertyChanged("ListChAndArthmeticCH");
            }
        }

        /// <summary>
        /// Combined list of device channels and arithmetic channels, shared by all instances. The
        /// rebuild and add methods lock it and run on the UI thread.
        /// </summary>
        public static ObservableCollection<CH> listChAndCHArithmetics { get; set; } = new ObservableCollection<CH>();

        /// <summary>
        /// Loads this instance's state. Only while the static arithmetic list is unset does it
        /// build that list, start the calculation task and build the combined channel list. It then
        /// turns on Always mode as the default, attaches the shared LoggingCSV, and restores the
        /// saved mode, OK channel and update interval from XmlMainScreen. Last, it copies the saved
        /// logging settings into LoggingCSV.
        /// </summary>
        private void InitData()
        {
            try
            {
                if (listCHArithmeticsSetting == null)
                {
                    listCHArithmeticsSetting = new ObservableCollection<CHArithmetic>();
                    GetListArithmeticCh();
                    StartCaculationCHA();
                    GetListCHAndArithmetic();
                }
                IsCheckAlwaysOnGet = true;
                LoggingCSV = LoggingCSV.Instance;
                if (ListChAndArthmeticCH == null)
                {
                    ListChAndArthmeticCH = listChAndCHArithmetics;
                }
                if (XmlStaticData.XmlMainScreen != null)
                {
                    if (XmlStaticData.XmlMainScreen.LoggingUpdate != null)
                    {
                        // A saved mode other than Always sets its own flag while Always stays true
                        // from above; an unknown name leaves only Always set.
                        switch (XmlStaticData.XmlMainScreen.LoggingUpdate)
                        {
                            case "Timer":
                                IsCheckTimer = true;
                                break;

                            case "Key":
                                IsCheckKey = true;
                                break;

                            case "OK":
                                IsCheckOk = true;
                                break;

                            case "Always":
                                IsCheckAlwaysOnGet = true;
                                break;
                        }
                    }
                    // The saved OK channel is matched by ID; if several entries match, the last
                    // one is selected.
                    if (XmlStaticData.XmlMainScreen.OKId != null)
                    {
                        foreach (var item in ListChAndArthmeticCH)
                        {
                            if (XmlStaticData.XmlMainScreen.OKId
                            .Equals(item.ID_IFEJForCH))
                            {
                                itemSelectCh_CHA = item;
                            }
                        }

                    }
                    if (XmlStaticData.XmlMainScreen.Update != null)
                    {
                        // A value that does not parse gives 0, the first interval, and a missing
                        // value gives index 1. The setter ignores indexes outside
                        // Constant.UPDATE_TIME_TABLE.
                        int.TryParse(XmlStaticData.XmlMainScreen.Update, out var updateIndex);
                        ItemUpdateSelect = updateIndex;
                    }
                    else
                    {
                        ItemUpdateSelect = 1;
                    }
                }
                // The logging settings are applied only when a save path was stored. Each saved
                // channel ID is matched against the combined list and every match is appended to
                // LoggingCSV.ListCHArthmeticsAndCH; IDs that are not found are skipped.
                if (XmlStaticData.XmlLoggingSetting.PathSaveFile != null)
                {
                    LoggingCSV.ToleranceJud = XmlStaticData.XmlLoggingSetting.ToleranceJud;
                    LoggingCSV.ToTalJud = XmlStaticData.XmlLoggingSetting.ToTalJud;
                    LoggingCSV.TimeStamp = XmlStaticData.XmlLoggingSetting.TimeStamp;
                    LoggingCSV.PathSaveFile = XmlStaticData.XmlLoggingSetting.PathSaveFile;
                    LoggingCSV.GetTypeFileExport = XmlStaticData.XmlLoggingSetting.TypeFileExport;
                    LoggingCSV.GetTypeSaveMethod = XmlStaticData.XmlLoggingSetting.TypeSaveMethod;
                    if (LoggingCSV.ListCHArthmeticsAndCH == null)
                    {
                        LoggingCSV.ListCHArthmeticsAndCH = new ObservableCollection<CH>();
                    }
                    if (XmlStaticData.XmlLoggingSetting.ListCH != null)
                    {
                        foreach (var xmlCh in XmlStaticData.XmlLoggingSetting.ListCH)
                        {
                            foreach (var chEj in ListChAndArthmeticCH)
                            {
                                if (xmlCh.ID.Equals(chEj.ID_IFEJForCH))
                                {
                                    LoggingCSV.ListCHArthmeticsAndCH.Add(chEj);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("InitData " + ex.Message);
            }
        }

        #endregion Define Timing

        #region Template

        /// <summary>
        /// Opens an empty template dialog of the type chosen in the combo ("00" EJ counter, "01"
        /// channel, "02" arithmetic) and reloads that type's names once the dialog closes.
        /// </summary>
        [Obsolete]
        private void AddTemplate(object args)
        {
            if (args != null)
            {
                try
                {
                    switch (_cmbTemplateTypeSelected.Key)
                    {
                        case EJCOUNTER_TEMPLATE_TYPE:
                            var counterTemplate = new View.Templates.CounterSettingDialogTemplate(null);
                            counterTemplate.ShowDialog();
                            GetEjcounterTemplateName();
                            break;

                        case CHANEL_TEMPLATE_TYPE:
                            var chanelTemplate = new View.Templates.CHSettingDialogTemplate(null);
                            chanelTemplate.ShowDialog();
                            GetChanelTemplateName();
                            break;

                        case ARITHMETIC_TEMPLATE_TYPE:
                            var arTemplate = new View.Templates.CHArithmeticSettingDialogTemplate(null);
                            arTemplate.ShowDialog();
                            GetArithmeticTemplateName();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("CommandAddTemplate " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Opens the dialog of the chosen type for the name selected in the ListView passed in,
        /// then reloads the names. Nothing happens while the name list is empty, and a warning is
        /// shown when no name is selected.
        /// </summary>
        [Obsolete]
        private void EditTemplate(object args)
        {
            if (args != null)
            {
                try
                {
                    var value = string.Empty;
                    if (TemplatesList != null && TemplatesList.Count > 0)
                    {
                        switch (_cmbTemplateTypeSelected.Key)
                        {
                            case EJCOUNTER_TEMPLATE_TYPE:
                                value = (args as ListView).SelectedItem as string;
                                if (value != null)
                                {
                                    var counterTemplate = new View.Templates.CounterSettingDialogTemplate(value);
                                    counterTemplate.ShowDialog();
                                    GetEjcounterTemplateName();
                                }
                                else
                                {
                                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "TemplateEditMessage"), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                break;
                            case CHANEL_TEMPLATE_TYPE:
                                value = (args as ListView).SelectedItem as string;
                                if (value != null)
                                {
                                    var chanelTemplate = new View.Templates.CHSettingDialogTemplate(value);
                                    chanelTemplate.ShowDialog();
                                    GetChanelTemplateName();
                                }
                                else
                                {
                                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "TemplateEditMessage"), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                break;
                            case ARITHMETIC_TEMPLATE_TYPE:
                                value = (args as ListView).SelectedItem as string;
                                if (value != null)
                                {
                                    var arTemplate = new View.Templates.CHArithmeticSettingDialogTemplate(value);
                                    arTemplate.ShowDialog();
                                    GetArithmeticTemplateName();
                                }
                                else
                                {
                                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "TemplateEditMessage"), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("CommandAddTemplate " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Deletes the selected template of the chosen type after an OK/Cancel confirmation,
        /// reports success and reloads the names. Cancel leaves the switch without deleting
        /// anything.
        /// </summary>
        [Obsolete]
        private void DeleteTemplate(object args)
        {
            if (args != null)
            {
                try
                {
                    var value = string.Empty;
                    if (TemplatesList != null && TemplatesList.Count > 0)
                    {
                        switch (_cmbTemplateTypeSelected.Key)
                        {
                            case EJCOUNTER_TEMPLATE_TYPE:
                                value = (args as ListView).SelectedItem as string;
                                if (value != null)
                                {
                                    var message = MessageBoxView.GetMessageOfKey(string.Empty, "TemplateDoDeleteMessage").Replace("{0}", value);
                                    MessageBoxManager.OK = "OK";
                                    MessageBoxManager.Cancel = "Cancel";
                                    MessageBoxManager.Register();
                                    var result = MessageBox.Show(message, "", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                                    MessageBoxManager.Unregister();
                                    if (result != MessageBoxResult.OK) break;
                                    XMLHelper.Instance.DeleteEjcounterTemplateByName(value);
                                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "TemplateDeleteSuccessMessage"), "", MessageBoxButton.OK, MessageBoxImage.Information);
                                    GetEjcounterTemplateName();

                                }
                                else
                                {
                                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "TemplateSelectToDeleteMessage"), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                break;
                            case CHANEL_TEMPLATE_TYPE:
                                value = (args as ListView).SelectedItem as string;
                                if (value != null)
                                {
                                    var message = MessageBoxView.GetMessageOfKey(string.Empty, "TemplateDoDeleteMessage").Replace("{0}", value);
                                    MessageBoxManager.OK = "OK";
                                    MessageBoxManager.Cancel = "Cancel";
                                    MessageBoxManager.Register();
                                    var result = MessageBox.Show(message, "", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                                    MessageBoxManager.Unregister();
                                    if (result != MessageBoxResult.OK) break;
                                    XMLHelper.Instance.DeleteChanelTemplateByName(value);
                                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "TemplateDeleteSuccessMessage"), "", MessageBoxButton.OK, MessageBoxImage.Information);
                                    GetChanelTemplateName();
                                }
                                else
                                {
                                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "TemplateSelectToDeleteMessage"), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                break;
                            case ARITHMETIC_TEMPLATE_TYPE:
                                value = (args as ListView).SelectedItem as string;
                                if (value != null)
                                {
                                    var message = MessageBoxView.GetMessageOfKey(string.Empty, "TemplateDoDeleteMessage").Replace("{0}", value);
                                    MessageBoxManager.OK = "OK";
                                    MessageBoxManager.Cancel = "Cancel";
                                    MessageBoxManager.Register();
                                    var result = MessageBox.Show(message, "", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                                    MessageBoxManager.Unregister();
                                    if (result != MessageBoxResult.OK) break;
                                    XMLHelper.Instance.DeleteArithmeticTemplateByName(value);
                                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "TemplateDeleteSuccessMessage"), "", MessageBoxButton.OK, MessageBoxImage.Information);
                                    GetArithmeticTemplateName();
                                }
                                else
                                {
                                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "TemplateSelectToDeleteMessage"), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On an error, the log gets the message and a box names the template taken
                    // from the ListView's selection.
                    _logger.Error("CommandAddTemplate " + ex.Message);
                    var message = MessageBoxView.GetMessageOfKey(string.Empty, "TemplateDeleteErrorMessage").Replace("{0}", (args as ListView).SelectedItem as string);
                    MessageBox.Show(message ?? "", "", MessageBoxButton.OKCancel, MessageBoxImage.Error);
                }
            }
        }

        public ICommand CommandAddTemplate { get; set; }
        public ICommand CommandEditTemplate { get; set; }
        public ICommand CommandDeleteTemplate { get; set; }

        /// <summary>
        /// The setter raises a change only for a new reference. The Get*TemplateName methods assign
        /// a new collection first and then add the names to it.
        /// </summary>
        public ObservableCollection<string> TemplatesList
        {
            get { return _templateList; }
            set
            {
                if (_templateList != value)
                {
                    _templateList = value;
                    OnPropertyChanged("TemplatesList");
                }
            }
        }

        public ObservableCollection<CboKeyValue> CmbTemplateTypes
        {
            get { return _cmbTemplateTypes; }
            set
            {
                if (_cmbTemplateTypes != value)
                {
                    _cmbTemplateTypes = value;
                    OnPropertyChanged("CmbTemplateTypes");
                }
            }
        }

        /// <summary>
        /// A new selection reloads the template names for that type.
        /// </summary>
        public CboKeyValue CmbTemplateTypeSelected
        {
            get { return _cmbTemplateTypeSelected; }
            set
            {
                if (_cmbTemplateTypeSelected != value)
                {
                    _cmbTemplateTypeSelected = value;
                    OnPropertyChanged("CmbTemplateTypeSelected");
                    RefreshAfterSelectTemplateType();
                }
            }
        }

        /// <summary>
        /// Replaces the name list with the EJ counter template names from XmlStaticData; a null
        /// source leaves the new list empty.
        /// </summary>
        private void GetEjcounterTemplateName()
        {
            TemplatesList = new ObservableCollection<string>();
            if (XmlStaticData.XmlEJCountersList != null)
            {
                foreach (var temp in XmlStaticData.XmlEJCountersList)
                {
                    TemplatesList.Add(temp.Name);
                }
            }
        }

        /// <summary>
        /// Same as above, for channel templates.
        /// </summary>
        private void GetChanelTemplateName()
        {
            TemplatesList = new ObservableCollection<string>();
            if (XmlStaticData.XmlCHesList != null)
            {
                foreach (var temp in XmlStaticData.XmlCHesList)
                {
                    TemplatesList.Add(temp.Name);
                }
            }
        }

        /// <summary>
        /// Same as above, for arithmetic templates.
        /// </summary>
        private void GetArithmeticTemplateName()
        {
            TemplatesList = new ObservableCollection<string>();
            if (XmlStaticData.XmlCHArithmeticsList != null)
            {
                foreach (var temp in XmlStaticData.XmlCHArithmeticsList)
                {
                    TemplatesList.Add(temp.Name);
                }
            }
        }

        /// <summary>
        /// Reloads the names for the type chosen in the combo; the import command calls this after
        /// an import.
        /// </summary>
        public void RefreshTemplateNamesList()
        {
            try
            {
                switch (_cmbTemplateTypeSelected.Key)
                {
                    case EJCOUNTER_TEMPLATE_TYPE:
                        {
                            GetEjcounterTemplateName();
                            break;
                        }
                    case CHANEL_TEMPLATE_TYPE:
                        {
                            GetChanelTemplateName();
                            break;
                        }
                    case ARITHMETIC_TEMPLATE_TYPE:
                        {
                            GetArithmeticTemplateName();
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("RefreshTemplateNamesList " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the combo entries from the resource strings numbered 213 to 215 with the given key
        /// prefix. It then sets each entry's Key to "0" plus its index, which gives the first three
        /// entries the EJCOUNTER, CHANEL and ARITHMETIC keys.
        /// </summary>
        private void GetTemplateType()
        {
            var resKeyStrFrom = 213;
            var resKeyStrTo = 215;
            int resMaxLength = 2;
            string keyPrefix = "_MainScreenTemplate_";
            // The out argument writes the backing field directly, so the property setter does not
            // see this change.
            ResourceDictionaryHelper.GetResourceStringCollectionParamsByKeyPrefix(out _cmbTemplateTypes, resKeyStrFrom, resKeyStrTo, resMaxLength, 0, keyPrefix);
            if (_cmbTemplateTypes != null)
            {
                for (int i = 0; i < _cmbTemplateTypes.Count; i++)
                {
                    _cmbTemplateTypes[i].Key = "0" + i;
                }
                var tmpTypes = _cmbTemplateTypes;
                // Setting null first makes the setter see a new value and raise its change, so the
                // combo shows the entries that were just loaded.
                CmbTemplateTypes = null;
                CmbTemplateTypes = tmpTypes;
                // Selecting the first entry reloads its template names whenever it differs from
                // the previous selection.
                CmbTemplateTypeSelected = _cmbTemplateTypes[0];
            }
        }

        /// <summary>
        /// Used at startup: loads the type combo and then the names of the selected type.
        /// </summary>
        private void GetIntForHandleTemplate()
        {
            GetTemplateType();
            if (_cmbTemplateTypeSelected != null)
            {
                switch (_cmbTemplateTypeSelected.Key)
                {
                    case EJCOUNTER_TEMPLATE_TYPE:
                        {
                            GetEjcounterTemplateName();
                            break;
                        }
                    case CHANEL_TEMPLATE_TYPE:
                        {
                            GetChanelTemplateName();
                            break;
                        }
                    case ARITHMETIC_TEMPLATE_TYPE:
                        {
                            GetArithmeticTemplateName();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Called by the CmbTemplateTypeSelected setter; nothing happens when the selection is
        /// null.
        /// </summary>
        private void RefreshAfterSelectTemplateType()
        {
            if (_cmbTemplateTypeSelected != null)
            {
                switch (_cmbTemplateTypeSelected.Key)
                {
                    case EJCOUNTER_TEMPLATE_TYPE:
                        {
                            GetEjcounterTemplateName();
                            break;
                        }
                    case CHANEL_TEMPLATE_TYPE:
                        {
                            GetChanelTemplateName();
                            break;
                        }
                    case ARITHMETIC_TEMPLATE_TYPE:
                        {
                            GetArithmeticTemplateName();
                            break;
                        }
                }
            }
        }

        #endregion Template
        /// <summary>
        /// Stores the main screen state to MainScreen.xml from the static copies, so it can run
        /// without an instance. The update interval is stored as its index. The mode is named by
        /// the first true flag in the order Always, Timer, Key, OK, and with no flag true the
        /// earlier mode name is kept. OKId is stored only in OK mode with a channel selected and is
        /// cleared otherwise.
        /// </summary>
        public static void SaveSetting()
        {
            try
            {
                var mainScreen = XmlStaticData.XmlMainScreen;
                // Constant.INDEX_TIME follows ItemUpdateSelect.
                mainScreen.Update = Constant.INDEX_TIME.ToString();
                if (isCheckAlwaysLogging)
                {
                    mainScreen.LoggingUpdate = "Always";
                }
                else if (isChecktimerLogging)
                {
                    mainScreen.LoggingUpdate = "Timer";
                }
                else if (isCheckKeyLogging)
                {
                    mainScreen.LoggingUpdate = "Key";
                }
                else if (isCheckOKLogging)
                {
                    mainScreen.LoggingUpdate = "OK";
                }
                if (isCheckOKLogging && stitemSelectCh_CHA != null)
                {
                    mainScreen.OKId = stitemSelectCh_CHA.ID_IFEJForCH;
                }
                else
                {
                    mainScreen.OKId = null;
                }
                XMLHelper.Instance.WriteMainScreenDataToXml(mainScreen, XmlConstant.FOLDER_APPLICATION_PATH, "MainScreen.xml");
            }
            catch (Exception ex)
            {
                _logger.Error("SaveSetting" + ex.Message);
            }
        }

        #endregion Properties
    }
}
