namespace SyveDex.View.Templates
{
    using System;
    using System.Windows;

    using SyveDex.Utilities;
    using SyveDex.ViewModel;
    using System.ComponentModel;
    using SyveDex.Entities;
    using SyveDex.Services;
    using SyveDex.View.SubWindows;

    /// <summary>
    /// Interaction logic for SettingDialogTemplate.xaml
    /// </summary>
    public partial class CHSettingDialogTemplate : Window
    {
        /// <summary>
        /// DataContext is a ChanelSettingTemplateViewModel built from name, which may be null, then
        /// the default language is applied.
        /// </summary>
        [Obsolete]
        public CHSettingDialogTemplate(string name = null)
        {
            this.InitializeComponent();

            this.DataContext = new ChanelSettingTemplateViewModel(name);
            XmlLocalizationUtil.SwitchLanguageDefault(this);
        }

        /// <summary>
        /// Closing by the title bar skips CloseCommand, so the USB module threads and the chart
        /// timer are resumed here too, as CloseWindow does.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            foreach (ModuleIF mIF in ThreadCheckUSB.GetlistModuleIFConnect())
            {
                mIF.waitHandle.Set();
            }
            Chart.dt.Start();
        }
    }
}
