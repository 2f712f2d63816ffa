/*
 * Block 2 settings view bound to a new TotalJudgementBlock2ViewModel, holding the owning
 * TotalJudgementViewModel. Loading passes the control to CommandLoaded. Unloading clears
 * block1Setting through block4Setting on the owner, so after this block closes, none of the four
 * reads as set.
 */
using SyveDex.Entities;
using SyveDex.Utilities;
using SyveDex.ViewModel;
using System.Windows;
using System.Windows.Controls;


namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// Interaction logic for TotalJudgementBlock2.xaml
    /// </summary>
    public partial class TotalJudgementBlock2 : UserControl
    {
        public TotalJudgementViewModel FromSubWindow { get; set; }

        public TotalJudgementBlock2(TotalJudgementViewModel fromSubWindow)
        {
            InitializeComponent();
            XmlLocalizationUtil.SwitchLanguageDefault(this);
            FromSubWindow = fromSubWindow;
            DataContext = new TotalJudgementBlock2ViewModel();
        }

        /// <summary>
        /// Fills the two channel lists from the block's last applied channels.
        /// </summary>
        private void TotalJudgementSetting_Loaded(object sender, RoutedEventArgs e)
        {
            ((TotalJudgementBlock2ViewModel)DataContext).CommandLoaded.Execute(this);
        }

        private void TotalJudgementSetting_Unload(object sender, RoutedEventArgs e)
        {
            this.FromSubWindow.block1Setting = false;
            this.FromSubWindow.block2Setting = false;
            this.FromSubWindow.block3Setting = false;
            this.FromSubWindow.block4Setting = false;
        }

    }
}
