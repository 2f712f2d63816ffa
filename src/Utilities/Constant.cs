using SyveDex.Xml.Common;
using SyveDex.Xml.Model;
using System.IO;

namespace SyveDex.Utilities
{
    /// <summary>
    /// Program-wide constants and the few settings that several parts read at run time.
    /// </summary>
    public static class Constant
    {
        #region Language
        /// <summary>
        /// Supported interface languages; each has a dictionary and, at the same index, a manual.
        /// </summary>
        public static readonly string[] LANG_TABLE = { "en-US", "zh-CN", "zh-TW" };
        public static readonly string[] MANUAL_FILE_NAME_PDF_TABLE =
        {
            "99MBC148A_LG QuickSetupTool Setup Manual_en.pdf",
            "99MBC148A_LG QuickSetupTool Setup Manual_zh-CN.pdf",
            "99MBC148A_LG QuickSetupTool Setup Manual_zh-TW.pdf"
        };
        /// <summary>
        /// Sub-window titles in every language (keys 248/249/250_SubWindow_02,
        /// 232_OutputSettingDialog_06, 296_SubWindowTolerance_15, 251_SubWindow_04), so that a
        /// language change can find and re-title each open sub-window.
        /// </summary>
        public static readonly string[] COUNTER_TABLE = { "Counter", "计数器", "計數器" };
        public static readonly string[] METER_TABLE = { "Meter", "仪表", "儀表" };
        public static readonly string[] CHART_TABLE = { "Chart", "图表", "圖表" };
        public static readonly string[] TJ_TABLE = { "Total Judgement", "综合判定", "綜合判定" };
        public static readonly string[] TJS_TABLE = { "Block Setting", "区块设定", "區塊設定" };
        public static readonly string[] CS_TABLE = { "Display Setting", "显示设定", "顯示設定" };
        #endregion

        /// <summary>
        /// Counter IDs that can be chosen as arbitrary ID (parameter 19), in order of preference.
        /// </summary>
        public static readonly string[] ARBITRARY_ID_ARRAY =
        {
            "50", "51", "52", "53", "54", "55", "56", "57", "58", "59",
            "60", "61", "62", "63", "64", "65", "66", "67", "68", "69",
            "70", "71", "72", "73", "74", "75", "76", "77", "78", "79",
            "80", "81", "82", "83", "84", "85", "86", "87", "88", "89",
            "90", "91", "92", "93", "94", "95", "96", "97", "98", "99"
        };

        #region Sub-windows
        /// <summary>
        /// True while a saved sub-window is rebuilt; subWindows then holds its saved description.
        /// </summary>
        public static bool CHECK_RESTORE_LAYOUT;
        public static XmlSubWindow subWindows;
        /// <summary>
        /// True while a meter/chart display setting panel is open.
        /// </summary>
        public static bool OPEN_DISPLAYSETTING;
        #endregion

        #region Logging and update interval
        public static string FOLDER_LOGGING_PATH = Path.Combine(XmlConstant.FOLDER_APPLICATION_PATH, "CSV");
        public static string FileNameLogginAuto = "Logging_";
        /// <summary>
        /// Update intervals in ms offered on the main window; INDEX_TIME is the chosen entry and
        /// TIME_UPDATE_DATA its value, the poll period and the Timer/OK logging period.
        /// </summary>
        public static readonly int[] UPDATE_TIME_TABLE = { 50, 100, 200, 500, 1000 };
        public static int INDEX_TIME = 1;
        public static int TIME_UPDATE_DATA = 100;
        /// <summary>
        /// Row interval in ms of "Always" logging.
        /// </summary>
        public const int TIME_LOGGING_ALWAYSONGET = 100;
        #endregion
    }
}
