namespace SyveDex.View.Templates
{
    using System;
    using System.Windows;

    using SyveDex.Utilities;
    using SyveDex.ViewModel;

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
    }
}
