using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace SyveDex.Services
{
    /// <summary>
    /// Watches the PC's serial ports about once a second: each new port becomes an IF unit that
    /// is connected at once, and a unit whose port disappears is disconnected and removed.
    /// </summary>
    public static class ThreadCheckUSB
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ObservableCollection<ModuleIF> listModuleIFConnect = new ObservableCollection<ModuleIF>();
        /// <summary>
        /// Units read from their settings files.
        /// </summary>
        public static List<ModuleIF> listModuleIFReadXML = new List<ModuleIF>();
        private static Timer timerCheckUSB;
        private static int checking;

        /// <summary>
        /// The known units; bound to the main window, so it is changed on the UI thread only.
        /// </summary>
        public static ObservableCollection<ModuleIF> GetlistModuleIFConnect()
        {
            return listModuleIFConnect;
        }

        public static List<ModuleIF> GetlistModuleIFSetting()
        {
            return listModuleIFReadXML;
        }

        public static void Start()
        {
            Utility.ReLoadXmlFiles();
            timerCheckUSB = new Timer(CheckPorts, null, 0, 1000);
        }

        private static void CheckPorts(object state)
        {
            // A pass that is still running (a disconnect waits about a second) is not overlapped.
            if (Interlocked.Exchange(ref checking, 1) == 1) return;
            try
            {
                string[] ports = SerialPort.GetPortNames();
                foreach (ModuleIF moduleIF in listModuleIFConnect.ToList())
                {
                    if (!ports.Contains(moduleIF.SerialPort.PortName))
                    {
                        RemoveModuleIF(moduleIF);
                    }
                }
                foreach (string port in ports)
                {
                    if (!listModuleIFConnect.Any(m => m.SerialPort.PortName == port))
                    {
                        AddModuleIF(port);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("CheckPorts " + ex.Message);
            }
            finally
            {
                checking = 0;
            }
        }

        private static void AddModuleIF(string port)
        {
            ModuleIF moduleIF = new ModuleIF();
            moduleIF.ISerialNo = GetUsbSerialNumber(port) ?? port;
            moduleIF.SerialPort.PortName = port;
            moduleIF.SerialPort.ISerialNo = moduleIF.ISerialNo;
            moduleIF.SerialPort.serialPortInfo = new SerialPortInfo
            {
                SerialPortIFBaudRate = 115200,
                SerialPortIFDataBits = 8,
                SerialPortIFDtrEnable = true,
                SerialPortIFRtsEnable = true,
                SerialPortIFParity = Parity.None,
                SerialPortIFStopBits = StopBits.One
            };
            // The unit's file as it is now: the IF unit dialog or a disconnect may have rewritten it.
            ModuleIF saved = XMLHelper.Instance.GetIFDeviceFromXmlData(moduleIF.ISerialNo, false);
            if (saved != null)
            {
                moduleIF.Name = saved.Name;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                moduleIF.IFModuleID = saved != null && !listModuleIFConnect.Any(m => m.IFModuleID == saved.IFModuleID)
                    ? saved.IFModuleID
                    : Enumerable.Range(1, 9).Select(i => i.ToString()).First(id => !listModuleIFConnect.Any(m => m.IFModuleID == id));
                moduleIF.StatusConnectComPort = Utility.StatusConnectComPort.NotConnectedyet;
                listModuleIFConnect.Add(moduleIF);
            });
            _logger.Info(string.Format("New IF unit {0} on {1}", moduleIF.ISerialNo, port));
            MainThreadHandle.Instance.CreateNewIF(moduleIF);
        }

        private static void RemoveModuleIF(ModuleIF moduleIF)
        {
            _logger.Info(string.Format("IF unit {0} removed from {1}", moduleIF.ISerialNo, moduleIF.SerialPort.PortName));
            moduleIF.StatusCommunicationDevice = Utility.StatusCommunicationDevice.DisConnectDevice;
            Application.Current.Dispatcher.Invoke(() =>
            {
                listModuleIFConnect.Remove(moduleIF);
                ObjectListData.HandleCloseCounterSettingDialog();
            });
            try
            {
                // The device is gone, so the port is closed before the disconnect tries to write.
                moduleIF.SerialPort.Close();
            }
            catch (Exception ex)
            {
                _logger.Info("Close removed port " + ex.Message);
            }
            Utility.DisConnectModuleIF(moduleIF);
        }

        /// <summary>
        /// The USB serial number Windows reports at the end of the port device's PNP id (e.g.
        /// "USB\VID_0590&amp;PID_00C8\A1B2C3"); null when there is none.
        /// </summary>
        private static string GetUsbSerialNumber(string port)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    "SELECT PNPDeviceID FROM Win32_PnPEntity WHERE Caption LIKE '%(" + port + ")'"))
                {
                    foreach (ManagementBaseObject device in searcher.Get())
                    {
                        string pnpDeviceId = device["PNPDeviceID"] as string;
                        if (pnpDeviceId != null && pnpDeviceId.StartsWith("USB\\"))
                        {
                            string serial = pnpDeviceId.Substring(pnpDeviceId.LastIndexOf('\\') + 1);
                            // Windows makes up an id containing '&' for a device without a serial.
                            if (serial.Length > 0 && !serial.Contains("&")) return serial;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Info("GetUsbSerialNumber " + ex.Message);
            }
            return null;
        }
    }
}
