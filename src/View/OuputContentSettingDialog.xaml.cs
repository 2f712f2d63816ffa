using SyveDex.Logging.models;
using SyveDex.ViewModel;
using System.Windows;

namespace SyveDex.View
{
    public partial class OuputContentSettingDialog : Window
    {
        public static LoggingCSV LoggingCSV { get; set; }

        public OuputContentSettingDialog(LoggingCSV loggingCSV)
        {
            LoggingCSV = loggingCSV;
            InitializeComponent();
            DataContext = new OuputSettingDialogViewModel();
        }
    }
}
