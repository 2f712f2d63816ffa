using SyveDex.Entities;
using SyveDex.Logging.Utilities;
using System.Collections.ObjectModel;
using System.Text;

namespace SyveDex.Logging.models
{
    /// <summary>
    /// The CSV output settings (columns, folder, format, save method, logged channels) and the
    /// judgement blocks, shared by the main window, the output dialog, the total-judgement panel
    /// and the logging task.
    /// </summary>
    public class LoggingCSV
    {
        private static LoggingCSV instance = null;
        private static readonly object padlock = new object();

        private LoggingCSV()
        {
        }

        public static LoggingCSV Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new LoggingCSV();
                    }
                    return instance;
                }
            }
        }

        #region Output settings
        public bool ToleranceJud { get; set; } = true;
        public bool ToTalJud { get; set; } = true;
        public bool TimeStamp { get; set; } = true;
        /// <summary>
        /// Null until the output settings are applied or a measurement starts.
        /// </summary>
        public string PathSaveFile { get; set; }
        public UtilityLogging.TypeFileExport GetTypeFileExport { get; set; } = UtilityLogging.TypeFileExport.CSV;
        public UtilityLogging.TypeSaveMethod GetTypeSaveMethod { get; set; } = UtilityLogging.TypeSaveMethod.AutoSave;
        /// <summary>
        /// Logged channels, in column order.
        /// </summary>
        public ObservableCollection<CH> ListCHArthmeticsAndCH { get; set; }
        #endregion

        #region Judgement blocks
        public string EvaluationToleranceTotal { get; set; }
        public string EvaluationToleranceBlock1 { get; set; }
        public string EvaluationToleranceBlock2 { get; set; }
        public string EvaluationToleranceBlock3 { get; set; }
        public string EvaluationToleranceBlock4 { get; set; }
        /// <summary>
        /// Comma-joined channel IDs of each block, e.g. "1011,1012".
        /// </summary>
        public StringBuilder NameBlock1 { get; set; } = new StringBuilder();
        public StringBuilder NameBlock2 { get; set; } = new StringBuilder();
        public StringBuilder NameBlock3 { get; set; } = new StringBuilder();
        public StringBuilder NameBlock4 { get; set; } = new StringBuilder();
        public ObservableCollection<CH> Block1List { get; set; } = new ObservableCollection<CH>();
        public ObservableCollection<CH> Block2List { get; set; } = new ObservableCollection<CH>();
        public ObservableCollection<CH> Block3List { get; set; } = new ObservableCollection<CH>();
        public ObservableCollection<CH> Block4List { get; set; } = new ObservableCollection<CH>();
        /// <summary>
        /// Last applied selection of each block's settings window.
        /// </summary>
        public ObservableCollection<CH> Block1List_ListOuputCH { get; set; } = new ObservableCollection<CH>();
        public ObservableCollection<CH> Block2List_ListOuputCH { get; set; } = new ObservableCollection<CH>();
        public ObservableCollection<CH> Block3List_ListOuputCH { get; set; } = new ObservableCollection<CH>();
        public ObservableCollection<CH> Block4List_ListOuputCH { get; set; } = new ObservableCollection<CH>();
        public ObservableCollection<CH> Block1List_ListOuputTableCH { get; set; }
        public ObservableCollection<CH> Block2List_ListOuputTableCH { get; set; }
        public ObservableCollection<CH> Block3List_ListOuputTableCH { get; set; }
        public ObservableCollection<CH> Block4List_ListOuputTableCH { get; set; }
        #endregion
    }
}
