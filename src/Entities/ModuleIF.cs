/*
 * Holds one interface module's identity and network settings, its arithmetic settings and its
 * serial communication state as bindable properties. Only IFModuleID, Name and
 * StatusConnectComPort raise change notifications through OnPropertyChanged from BaseViewModel.
 * The other properties change silently, so bound views do not refresh when they are set. The
 * constructor supplies the serial port and an empty command queue. ListEJCounter and waitHandle
 * stay null until a caller assigns them.
 */
using SyveDex.Models;
using SyveDex.Utilities;
using static SyveDex.Utilities.Utility;
using SyveDex.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyveDex.Entities
{
    public class ModuleIF : BaseViewModel
    {
        private StatusConnectComPort _StatusConnectComPort;

        /// <summary>
        /// Creates both objects here so the serial port and command queue are non-null right after
        /// construction.
        /// </summary>
        public ModuleIF()
        {
            SerialPort = new SerialPortIF();
            QueueCommandInfo = new Queue<CommandInfo>();
        }
        #region Data Model Info
        public ObservableCollection<CHArithmetic> ArithmeticSettings { get; set; } = new ObservableCollection<CHArithmetic>();
        private string _IFModuleID;
        public string IFModuleID 
        {
            get => _IFModuleID;
            set
            {
                _IFModuleID = value;
                // The string passed must match the property name exactly, or bindings to
                // IFModuleID won't refresh.
                OnPropertyChanged("IFModuleID");
            }
        }
        public string IFModuleID_Old { get; set; }
        private string _Name = "";
        public string Name { get => _Name; 
            set { 
                _Name = value;
                OnPropertyChanged("Name");
            } }
        public string ISerialNo { get; set; }
        public string IFModuleSerialNo { get; set; }
        public string IFModuleF_Wver { get; set; }
        public string IFModuleF_MACAddr { get; set; }
        public string IFModuleF_IPMode { get; set; }
        public string IFModuleF_IPAddr { get; set; }
        public string IFModuleF_DHCPMode { get; set; }
        public string IFModuleF_SubNetMask { get; set; }
        public string IFModuleF_DefaultGW { get; set; }
        public int NumberEjCounter { get; set; }
        public string CounterID { get; set; }
        public List<EJCounter> ListEJCounter { get; set; }

        #endregion

        #region ModbusInit
        public SerialPortIF SerialPort { get; set; }
        public Queue<CommandInfo> QueueCommandInfo { get; set; }
        public System.Threading.EventWaitHandle waitHandle { get; set; }
        public StatusConnectComPort StatusConnectComPort { get => _StatusConnectComPort;
            set {_StatusConnectComPort = value;
                OnPropertyChanged("StatusConnectComPort");
            } }
        public StatusCommunicationDevice StatusCommunicationDevice { get; set; } 
        #endregion
    }
}
