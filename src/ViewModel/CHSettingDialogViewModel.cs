using SyveDex.Entities;
using System.Collections.ObjectModel;

namespace SyveDex.ViewModel
{
    public class CHSettingDialogViewModel : BaseViewModel
    {
        public CHSettingDialogViewModel(ObservableCollection<CHArithmetic> listCHArithmetic, CHArithmetic chArithmetic)
        {
            throw new System.NotImplementedException();
        }
    }
}
