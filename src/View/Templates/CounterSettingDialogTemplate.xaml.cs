namespace SyveDex.View.Templates
{
    using SyveDex.Utilities;
    using SyveDex.ViewModel;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;
    using SyveDex.Entities;
    using SyveDex.Services;
    using SyveDex.View.SubWindows;

    /// <summary>
    /// Interaction logic for SettingDialogTemplate.xaml
    /// </summary>
    public partial class CounterSettingDialogTemplate : Window
    {
        /// <summary>
        /// Binds a CounterSettingTemplateViewModel created from name, which may be null, and
        /// applies the default language.
        /// </summary>
        [Obsolete]
        public CounterSettingDialogTemplate(string name = null)
        {

            this.InitializeComponent();

            this.DataContext = new CounterSettingTemplateViewModel(name);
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
