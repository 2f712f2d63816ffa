namespace SyveDex.View.Templates
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using SyveDex.Utilities;
    using SyveDex.ViewModel;
    using System.ComponentModel;
    using SyveDex.Entities;
    using SyveDex.Services;
    using SyveDex.View.SubWindows;

    /// <summary>
    /// Interaction logic for SettingDialogTemplate.xaml
    /// </summary>
    public partial class CHArithmeticSettingDialogTemplate : Window
    {
        /// <summary>
        /// Sets a CHArithmeticSettingTemplateViewModel as DataContext, passing name through, then
        /// applies the default language.
        /// </summary>
        [Obsolete]
        public CHArithmeticSettingDialogTemplate(string name = null)
        {
            this.InitializeComponent();

            this.DataContext = new CHArithmeticSettingTemplateViewModel(name);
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
