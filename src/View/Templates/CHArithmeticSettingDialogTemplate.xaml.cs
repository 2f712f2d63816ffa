namespace SyveDex.View.Templates
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using SyveDex.Utilities;
    using SyveDex.ViewModel;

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
    }
}
