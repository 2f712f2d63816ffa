using SyveDex.Entities;
using SyveDex.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;

namespace SyveDex.View
{
    public partial class CHSettingDialog : Window
    {
        public CHSettingDialog(ObservableCollection<CHArithmetic> listCHArithmetic, CHArithmetic chArithmetic)
        {
            InitializeComponent();
            DataContext = new CHSettingDialogViewModel(listCHArithmetic, chArithmetic);
        }
    }
}
