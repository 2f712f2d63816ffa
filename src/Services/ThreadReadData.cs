/*
 * Runs a background thread that reads from one module's serial port for as long as the port is
 * open. It gathers the received text into a buffer, splits it into lines with HandleDataReceive,
 * and hands each non-blank line to CommandHandle for that module. ThreadSendData creates and
 * starts it after opening the port, so both threads share the same ModuleIF and port.
 */
using SyveDex.Entities;
using System;
using System.Threading;

using static SyveDex.Utilities.Utility;

namespace SyveDex.Services
{
    public class ThreadReadData : ThreadSendData
    {
        public Thread threadRead;
        public ModuleIF moduleIFCurrent { get; set; }
        public ThreadReadData(ModuleIF moduleIF)
        {
            this.moduleIFCurrent = moduleIF;
            threadRead = new Thread(new ThreadStart(DoWork));
        }
        public void Start()
        {
            threadRead.Start();
        }
        protected override void DoWork()
        {
            try
            {
                string ReadString = string.Empty;
                if (moduleIFCurrent == null) { return; }
                if (moduleIFCurrent.SerialPort == null) { return; }
                _logger.Info("ThreadRead ============Start");
                while (moduleIFCurrent.SerialPort.IsOpen)
                {
                    try
                    {
                        // Reads are appended and the buffer is passed by ref, so whatever
                        // HandleDataReceive leaves in it is carried into the next pass.
                        ReadString += moduleIFCurrent.SerialPort.ReadExisting();
                        HandleDataReceive(ref ReadString, out string[] Lstr);
                        if (Lstr == null || (Lstr != null && Lstr.Length == 0)) { continue; }
                        for (int i = 0; i < Lstr.Length; i++)
                        {
                            if (string.IsNullOrEmpty(Lstr[i].Trim())) { continue; }
                            CommandHandle.Instance.MappingResponseModuleIF(moduleIFCurrent, Lstr[i]);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed pass is logged and reading continues while the port stays open.
                        _logger.Error("ThreadReadData HandleDataReceive " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Info("ThreadReadData " + ex.Message);
            }
        }
    }
}
