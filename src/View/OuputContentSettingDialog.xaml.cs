using SyveDex.Logging.models;
using SyveDex.ViewModel;
using System.ComponentModel;
using System.Windows;

namespace SyveDex.View
{
    /// <summary>
    /// Output settings of the CSV logging: columns, folder, format, save method and logged
    /// channels. Units and charts are paused while it is open.
    /// </summary>
    public partial class OuputContentSettingDialog : Window
    {
        public static LoggingCSV LoggingCSV { get; set; }

        public OuputContentSettingDialog(LoggingCSV loggingCSV)
        {
            LoggingCSV = loggingCSV;
            InitializeComponent();
            DataContext = new OuputSettingDialogViewModel();
        }

        private void OuputContentSettingDialog_Loaded(object sender, RoutedEventArgs e)
        {
            ((OuputSettingDialogViewModel)DataContext).CommandLoaded.Execute(this);
        }

        /// <summary>
        /// Closing by the title bar must also resume the units and charts paused on load; with a
        /// null parameter CommandClose only resumes them (the window is already closing).
        /// </summary>
        private void OuputContentSettingDialog_Closing(object sender, CancelEventArgs e)
        {
            ((OuputSettingDialogViewModel)DataContext).CommandClose.Execute(null);
        }
    }
}
