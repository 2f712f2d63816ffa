using SyveDex.Entities;
using SyveDex.Services;
using SyveDex.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SyveDex.ViewModel
{
    /// <summary>
    /// View model of the IF unit setting dialog: the unit's name, its IF ID and, for a network
    /// ("EN") unit, its network settings. Apply changes the unit and writes its settings file.
    /// </summary>
    public class IFUnitSettingViewModel : BaseViewModel
    {
        private readonly ModuleIF moduleIF;
        private string _txtName;
        private string _txtIFModuleID;
        private string _txtIPMode;
        private string _txtIPAddr;
        private string _txtDHCPMode;
        private string _txtSubNetMask;
        private string _txtDefaultGW;
        private ICommand applyCommand;
        private ICommand closeCommand;

        public IFUnitSettingViewModel(ModuleIF moduleIF)
        {
            this.moduleIF = moduleIF;
            if (moduleIF != null)
            {
                _txtName = moduleIF.Name;
                _txtIFModuleID = moduleIF.IFModuleID;
                _txtIPMode = moduleIF.IFModuleF_IPMode;
                _txtIPAddr = moduleIF.IFModuleF_IPAddr;
                _txtDHCPMode = moduleIF.IFModuleF_DHCPMode;
                _txtSubNetMask = moduleIF.IFModuleF_SubNetMask;
                _txtDefaultGW = moduleIF.IFModuleF_DefaultGW;
            }
        }

        #region Properties

        public string TxtName
        {
            get { return _txtName; }
            set { if (_txtName != value) { _txtName = value; OnPropertyChanged("TxtName"); } }
        }

        public string TxtIFModuleID
        {
            get { return _txtIFModuleID; }
            set { if (_txtIFModuleID != value) { _txtIFModuleID = value; OnPropertyChanged("TxtIFModuleID"); } }
        }

        public string TxtIPMode
        {
            get { return _txtIPMode; }
            set { if (_txtIPMode != value) { _txtIPMode = value; OnPropertyChanged("TxtIPMode"); } }
        }

        public string TxtIPAddr
        {
            get { return _txtIPAddr; }
            set { if (_txtIPAddr != value) { _txtIPAddr = value; OnPropertyChanged("TxtIPAddr"); } }
        }

        public string TxtDHCPMode
        {
            get { return _txtDHCPMode; }
            set { if (_txtDHCPMode != value) { _txtDHCPMode = value; OnPropertyChanged("TxtDHCPMode"); } }
        }

        public string TxtSubNetMask
        {
            get { return _txtSubNetMask; }
            set { if (_txtSubNetMask != value) { _txtSubNetMask = value; OnPropertyChanged("TxtSubNetMask"); } }
        }

        public string TxtDefaultGW
        {
            get { return _txtDefaultGW; }
            set { if (_txtDefaultGW != value) { _txtDefaultGW = value; OnPropertyChanged("TxtDefaultGW"); } }
        }

        public string ISerialNo => moduleIF?.ISerialNo;

        public string MACAddr => moduleIF?.IFModuleF_MACAddr;

        /// <summary>
        /// Only a unit whose version contains "EN" has network settings (they are read at connect).
        /// </summary>
        public bool IsNetworkUnit => moduleIF != null && moduleIF.IFModuleF_Wver != null && moduleIF.IFModuleF_Wver.Contains("EN");

        #endregion

        #region Commands

        public ICommand ApplyCommand
        {
            get
            {
                if (applyCommand == null)
                {
                    applyCommand = new RelayCommand<Window>(p => true, Apply);
                }
                return applyCommand;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand<Window>(p => true, p => p.Close());
                }
                return closeCommand;
            }
        }

        private void Apply(Window window)
        {
            try
            {
                string messageKey = ApplyToUnit();
                if (messageKey != null)
                {
                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, messageKey), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                window.Close();
            }
            catch (Exception ex)
            {
                _logger.Error("Error IFUnitSetting Apply: " + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Applies the form to the unit and writes its settings file. The IF ID must be one digit 1 to
        /// 9 (the first character of every channel ID) that no other unit uses. Returns the key of the
        /// message that rejects the input, or null once applied.
        /// </summary>
        public string ApplyToUnit()
        {
            string id = TxtIFModuleID == null ? string.Empty : TxtIFModuleID.Trim();
            if (id.Length != 1 || id[0] < '1' || id[0] > '9')
            {
                return "IFUnitIdInvalidMessage";
            }
            if (ThreadCheckUSB.GetlistModuleIFConnect().Any(m => m != moduleIF && m.IFModuleID == id))
            {
                return "IFUnitIdUsedMessage";
            }

            moduleIF.Name = TxtName == null ? string.Empty : TxtName.Trim();

            if (id != moduleIF.IFModuleID)
            {
                // The channels take the new ID at once (the replies would rebuild them anyway), and
                // the sub-window panels that show them follow.
                moduleIF.IFModuleID_Old = moduleIF.IFModuleID;
                moduleIF.IFModuleID = id;
                foreach (EJCounter ejCounter in moduleIF.ListEJCounter ?? Enumerable.Empty<EJCounter>())
                {
                    foreach (CH ch in ejCounter.ListCH)
                    {
                        string oldId = ch.ID_IFEJForCH;
                        ch.ID_IFEJForCH = id + ejCounter.EJCounterID + ch.ID;
                        Utility.UpdateIDForListComponet(oldId, ch.ID_IFEJForCH);
                    }
                }
            }

            if (IsNetworkUnit)
            {
                // The poll loop sends the queued writes after its next pass.
                moduleIF.IFModuleF_IPMode = WriteNetworkSetting(Utility.CommandKey.WIM, moduleIF.IFModuleF_IPMode, TxtIPMode);
                moduleIF.IFModuleF_IPAddr = WriteNetworkSetting(Utility.CommandKey.WIP, moduleIF.IFModuleF_IPAddr, TxtIPAddr);
                moduleIF.IFModuleF_DHCPMode = WriteNetworkSetting(Utility.CommandKey.WDM, moduleIF.IFModuleF_DHCPMode, TxtDHCPMode);
                moduleIF.IFModuleF_SubNetMask = WriteNetworkSetting(Utility.CommandKey.WNK, moduleIF.IFModuleF_SubNetMask, TxtSubNetMask);
                moduleIF.IFModuleF_DefaultGW = WriteNetworkSetting(Utility.CommandKey.WGW, moduleIF.IFModuleF_DefaultGW, TxtDefaultGW);
            }

            Utility.SaveFileSettingIF(moduleIF);
            return null;
        }

        /// <summary>
        /// Queues "KEY,00x0,value" when the value changed; returns the value the unit now has.
        /// </summary>
        private string WriteNetworkSetting(Utility.CommandKey key, string oldValue, string newValue)
        {
            newValue = newValue == null ? null : newValue.Trim();
            if (string.IsNullOrEmpty(newValue) || newValue == oldValue)
            {
                return oldValue;
            }
            CommandModel.Instance.AddCommand(moduleIF, Utility.FormatCommand(string.Format("{0},00x0,{1}", key, newValue)));
            return newValue;
        }
    }
}
