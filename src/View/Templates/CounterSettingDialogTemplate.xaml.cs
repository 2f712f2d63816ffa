namespace SyveDex.View.Templates
{
    using SyveDex.Utilities;
    using SyveDex.ViewModel;
    using System;
    using System.Windows;
    using System.Windows.Controls;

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

    }
}
