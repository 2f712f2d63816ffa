using SyveDex.Utilities;
using SyveDex.ViewModel;
using System.Windows;

namespace SyveDex.View
{
    /// <summary>
    /// Settings of the IF unit that MainScreenViewModel.moduleIFCurrent hands over: name, IF ID and,
    /// for a network unit, the network settings.
    /// </summary>
    public partial class IFUnitSettingDialog : Window
    {
        public IFUnitSettingDialog()
        {
            InitializeComponent();
            DataContext = new IFUnitSettingViewModel(MainScreenViewModel.moduleIFCurrent);
            XmlLocalizationUtil.SwitchLanguageDefault(this);
        }
    }
}
