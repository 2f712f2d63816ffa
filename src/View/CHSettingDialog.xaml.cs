using SyveDex.Entities;
using SyveDex.Utilities;
using SyveDex.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;

namespace SyveDex.View
{
    public partial class CHSettingDialog : Window
    {
        /// <summary>
        /// chArithmetic null adds a computed channel to listCHArithmetic; otherwise that channel
        /// is edited. Then the default language is applied.
        /// </summary>
        public CHSettingDialog(ObservableCollection<CHArithmetic> listCHArithmetic, CHArithmetic chArithmetic)
        {
            InitializeComponent();
            DataContext = new CHSettingDialogViewModel(listCHArithmetic, chArithmetic);
            XmlLocalizationUtil.SwitchLanguageDefault(this);
        }
    }
}
