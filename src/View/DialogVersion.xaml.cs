using System.Windows;

namespace SyveDex.View
{
    public partial class DialogVersion : Window
    {
        public DialogVersion()
        {
            InitializeComponent();
        }
    }
}
