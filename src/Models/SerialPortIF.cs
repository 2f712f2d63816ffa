/*
 * A serial port that also carries a module serial number and the settings it was configured with.
 * SettingComPort must run first: it records the settings and copies data bits, baud rate and the
 * DTR and RTS flags onto the port, and OpenPort does nothing until it has. OpenPort reopens the
 * module's port and CloseComPort closes this port. Each reports the new connection status under
 * this object's serial number.
 */
using SyveDex.Entities;
using SyveDex.Logging.Utilities;
using SyveDex.Settings;
using SyveDex.Utilities;
using log4net;
using System;
using System.IO.Ports;
using System.Reflection;
using static SyveDex.Utilities.Utility;

namespace SyveDex.Models
{
    /// <summary>
    /// SerialPortIF Model
    /// </summary>
    public class SerialPortIF : SerialPort
    {
        /// <summary>
        /// Log
        /// </summary>
        private readonly ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// get set serialPortInfo
        /// </summary>
        public SerialPortInfo serialPortInfo { get; set; }

        /// <summary>
        /// Get set ISeRiAL No
        /// </summary>
        public string ISerialNo { get; set; }

        /// <summary>
        /// Setting ComPort
        /// </summary>
        /// <param name="serialPort"></param>
        public void SettingComPort(SerialPortInfo serialPort)
        {
            try
            {
                // A null argument returns with the earlier settings and port values left as they
                // were.
                if (serialPort == null) { return; }

                serialPortInfo = serialPort;
                this.DataBits = serialPort.SerialPortIFDataBits;
                this.Parity = this.Parity;
                // Stop bits are always one, whatever the settings hold.
                this.StopBits = StopBits.One;
                this.BaudRate = serialPort.SerialPortIFBaudRate;
                this.DtrEnable = serialPort.SerialPortIFDtrEnable;
                this.RtsEnable = serialPort.SerialPortIFRtsEnable;
            }
            catch (Exception)
            {
                // SerialPort setters throw on out-of-range values, such as data bits outside 5 to
                // 8. The failure is only written to the console, and the values set before it stay
                // applied.
                Console.WriteLine("Setting Com Port failed");
            }
        }

        /// <summary>
        /// Open ComPort
        /// </summary>
        /// <param name="moduleIF"></param>
        public void OpenPort(ModuleIF moduleIF)
        {
            try
            {
                if (serialPortInfo == null || moduleIF == null) { return; }

                // Works on the module's own SerialPort, not necessarily this object. An open port
                // is closed first because Open throws on a port that is already open.
                if (moduleIF.SerialPort.IsOpen)
                {
                    moduleIF.SerialPort.Close();
                }
                moduleIF.SerialPort.Open();

                // Reached only after Open succeeds, so the connected status is set only for an
                // open port.
                Utility.SetStatusIF(StatusCommunicationDevice.ConnectedDevice, StatusConnectComPort.ConnectedComport, this.ISerialNo);
                _logger.Info(string.Format("Open moduleIF = {0}, comport = {1}", moduleIF.ISerialNo, moduleIF.SerialPort.PortName));

            }
            catch (Exception)
            {
                // On failure this object is closed if open; no status is set and nothing is
                // logged.
                if (this.IsOpen)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Close ComPort
        /// </summary>
        public void CloseComPort(ModuleIF moduleIF)
        {
            try
            {
                // Buffers are discarded only while the port is open, since the discard calls throw
                // on a closed port.
                if (this.IsOpen)
                {
                    this.DiscardInBuffer();
                    this.DiscardOutBuffer();
                    this.Close();
                }
                // The disconnected status is set even when the port was already closed.
                Utility.SetStatusIF(StatusCommunicationDevice.ConnectedDevice, StatusConnectComPort.DisConnected, this.ISerialNo);

                // Logging needs a module with a port, a name and a port name; without them the
                // close goes unlogged.
                if (moduleIF == null|| (moduleIF.SerialPort == null) || (string.IsNullOrEmpty(moduleIF.Name))  || (string.IsNullOrEmpty(moduleIF.SerialPort.PortName)))
                {
                    return;
                }
                _logger.Info(string.Format("Close moduleIF = {0}, comport = {1}", moduleIF.Name, moduleIF.SerialPort.PortName));

            }
            catch (Exception ex)
            {
               
                _logger.Info("CloseComPort " + ex.Message);
            }
        }
    }
}
