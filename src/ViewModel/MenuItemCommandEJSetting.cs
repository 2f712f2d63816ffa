using SyveDex.Entities;
using SyveDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace SyveDex.ViewModel
{
    /// <summary>
    /// The counter entries of a unit's context menu: one per counter, opening its settings dialog.
    /// </summary>
    public class MenuItemCommandEJSetting
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(MenuItemCommandEJSetting));

        public void DenfineCommandEJSetting(ModuleIF moduleIF, ObservableCollection<MenuItemViewModel> menuItems, ResourceDictionary resource)
        {
            foreach (EJCounter ejCounter in moduleIF.ListEJCounter)
            {
                string ejCounterId = ejCounter.EJCounterID;
                string name = string.IsNullOrEmpty(ejCounter.Name) ? string.Empty : " : " + ejCounter.Name;
                menuItems.Add(new MenuItemViewModel(string.Format("{0} {1}{2}", resource["017_MainScreen_IFUnit_04"], ejCounterId, name),
                    new RelayCommand<ModuleIF>(null, m => OpenCounterSettingDialog(m, ejCounterId))));
            }
        }

        [Obsolete]
        private static void OpenCounterSettingDialog(ModuleIF moduleIF, string ejCounterId)
        {
            try
            {
                View.CounterSettingDialog dialog = new View.CounterSettingDialog(moduleIF, ejCounterId);
                ObjectListData.AddCounterSettingDialogOpen(dialog);
                dialog.Show();
            }
            catch (Exception ex)
            {
                _logger.Error("OpenCounterSettingDialog " + ex.Message);
            }
        }
    }
}
