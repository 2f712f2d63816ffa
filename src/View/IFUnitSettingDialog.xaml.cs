using System.Windows;

namespace SyveDex.View
{
    public partial class IFUnitSettingDialog : Window
    {
        public IFUnitSettingDialog()
        {
            InitializeComponent();
        }
    }
}
