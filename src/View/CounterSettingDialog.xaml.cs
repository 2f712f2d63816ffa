using SyveDex.Entities;
using SyveDex.Services;
using SyveDex.Utilities;
using SyveDex.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SyveDex.View
{
    /// <summary>
    /// Interaction logic for CounterSettingDialog.xaml
    /// </summary>
    public partial class CounterSettingDialog : Window
    {
        public string EJCounterSelectedId { get; set; }

        [Obsolete]
        public CounterSettingDialog(ModuleIF moduleIFCurrent, string ejCounterSelectedId, CH ch = null, bool isOnlyChSetting = false)
        {
            InitializeComponent();
            // Every control binds to this view model, so it must be assigned to DataContext after
            // InitializeComponent has built the controls; ch and isOnlyChSetting are passed
            // through unchanged.
            this.DataContext = new CounterSettingViewModel(moduleIFCurrent, ejCounterSelectedId, ch, isOnlyChSetting);
            // Runs after the DataContext is set, so localized text is applied to the already-built
            // control tree.
            XmlLocalizationUtil.SwitchLanguageDefault(this);
        }

        /// <summary>
        /// Every close (the Close buttons, the title bar, ObjectListData.HandleCloseCounterSettingDialog)
        /// passes here, so the unit's polling and the charts always resume.
        /// </summary>
        private void CounterSettingDialog_Closing(object sender, CancelEventArgs e)
        {
            CounterSettingViewModel counterSettingViewModel = DataContext as CounterSettingViewModel;
            if (counterSettingViewModel != null)
            {
                counterSettingViewModel.HandleWindowClosing();
            }
        }
    }
}
