using SyveDex.Helpers;
using SyveDex.Services;
using SyveDex.Utilities;
using log4net;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace SyveDex
{
    /// <summary>
    /// Shown while the program starts: chooses the language, loads the settings, starts looking
    /// for IF units and then hands over to the main window.
    /// </summary>
    public partial class SplashScreen : Window
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Longest wait for the units found at start to report their channels.
        /// </summary>
        private const int WAIT_UNITS_MS = 5000;

        /// <summary>
        /// The current interface language, one of Constant.LANG_TABLE.
        /// </summary>
        public static string LanguageTag { get; set; } = "en-US";

        public SplashScreen()
        {
            InitializeComponent();
        }

        private void SplashScreen_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                XMLHelper.Instance.LoadXmlStaticData();
                LanguageTag = ChooseLanguage(XmlStaticData.XmlApplicationSetting.Lang, CultureInfo.CurrentCulture.Name);
                XmlStaticData.XmlApplicationSetting.Lang = LanguageTag;
                DropdownListDataHelper.GetInitDefaultComboboxs();
                ThreadCheckUSB.Start();
            }
            catch (Exception ex)
            {
                _logger.Error("Start " + ex.Message);
            }
            // The saved OK-mode and logged channels are restored only from channels already
            // known, so the units found at start get a few seconds to report theirs.
            Stopwatch stopwatch = Stopwatch.StartNew();
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
            timer.Tick += (s, args) =>
            {
                bool unitsReady;
                try
                {
                    unitsReady = ThreadCheckUSB.GetlistModuleIFConnect().All(m => m.ListEJCounter != null
                        && m.ListEJCounter.All(ej => ej.ListCH.All(ch => !string.IsNullOrEmpty(ch.ID_IFEJForCH))));
                }
                catch (InvalidOperationException)
                {
                    // A reader thread was filling the counter list at that moment.
                    unitsReady = false;
                }
                if ((unitsReady && stopwatch.ElapsedMilliseconds > 1500) || stopwatch.ElapsedMilliseconds > WAIT_UNITS_MS)
                {
                    timer.Stop();
                    MainScreen mainScreen = new MainScreen();
                    Application.Current.MainWindow = mainScreen;
                    mainScreen.Show();
                    Close();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// The saved language if supported, else the one of the PC's culture, else English.
        /// </summary>
        private static string ChooseLanguage(string savedLang, string cultureName)
        {
            if (savedLang != null && Utility.Checklang(savedLang))
            {
                return savedLang;
            }
            string lang = Utility.CheckOnlylang(cultureName);
            return lang != null && Utility.Checklang(lang) ? lang : "en-US";
        }
    }
}
