/*
 * Drives one module over its serial port on a dedicated thread. It configures and opens the port,
 * starts the reader thread, and runs the initial exchange, an optional network exchange and the
 * settings exchange. It then polls counter channels until the port closes. Commands are put in the
 * module's QueueCommandInfo by CommandHandle, taken out one at a time by CommandModel.GetCommand,
 * and written to the port. A wait handle created here gates each polling cycle, and each cycle is
 * padded to an interval set by MainScreenViewModel's measuring flags.
 */
using SyveDex.Entities;
using SyveDex.Models;
using SyveDex.ViewModel;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

using static SyveDex.Utilities.Constant;
using static SyveDex.Utilities.Utility;

namespace SyveDex.Services
{
    public class ThreadSendData
    {
        protected readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public string PortName { get; set; }
        public SerialPortInfo serialPortInfo { get; set; }
        public Thread ThreadIF { get; set; }
        public SerialPortIF SerialPortIF { get; set; }
        public ThreadReadData threadReadData { get; set; }
        public EventWaitHandle waitHandle;
        public ModuleIF ModuleIFCurren { get; set; }
        public Queue<CommandInfo> CurrenQueueCommandInfo { get; set; }
        /// <summary>
        /// Wires the module's queue, port and port settings into this instance and creates the
        /// reader. It creates the send thread but does not start it. A null module leaves every
        /// field unset, and DoWork then returns at once.
        /// </summary>
        public ThreadSendData(ModuleIF moduleIF)
        {
            if (moduleIF == null) return;
            this.CurrenQueueCommandInfo = moduleIF.QueueCommandInfo;
            this.ModuleIFCurren = moduleIF;
            this.SerialPortIF = moduleIF.SerialPort;
            // Created signalled, so polling runs at once. It is also stored on the module, so code
            // holding the module can Reset it to pause the loop at WaitOne and Set it to resume.
            moduleIF.waitHandle = new ManualResetEvent(true);
            this.waitHandle = moduleIF.waitHandle;
            this.serialPortInfo = moduleIF.SerialPort.serialPortInfo;
            threadReadData = new ThreadReadData(moduleIF);
            ThreadIF = new Thread(new ThreadStart(DoWork));
        }
        /// <summary>
        /// ThreadReadData's constructor chains here implicitly, so a reader sets none of the send
        /// fields and builds no nested reader or thread.
        /// </summary>
        public ThreadSendData() { }
        protected virtual void DoWork()
        {
            try
            {
                _logger.Info("ThreadSend ============Start");
                if (ModuleIFCurren == null || SerialPortIF == null || serialPortInfo == null) { return; }
                SerialPortIF.SettingComPort(serialPortInfo);
                SerialPortIF.OpenPort(ModuleIFCurren);
                if (!SerialPortIF.IsOpen) { return; }
                // The reader starts before any command is written, so responses to the initial
                // exchange are mapped while SendCommandinit waits for the counter list to fill.
                threadReadData.Start();
                SendCommandinit(ModuleIFCurren);
                // Network initialisation runs only when the module's version string contains EN.
                if (ModuleIFCurren.IFModuleF_Wver.Contains("EN"))
                {
                    SendCommandNetworkinit(ModuleIFCurren);
                }
                // SSU and PCH are queued here and written by the drain loop below. SSU is queued
                // again after StartConnectModule for the polling loop's first drain.
                CommandHandle.Instance.MappingCommandByKey(CommandKey.SSU, ModuleIFCurren, "", "", "", "", "");
                CommandHandle.Instance.MappingCommandByKey(CommandKey.PCH, ModuleIFCurren, "", "", "", "", "");
                SendCommandGetSetting(ModuleIFCurren);
                while (ModuleIFCurren.QueueCommandInfo.Count > 0)
                {
                    CommandInfo command = null;
                    command = CommandModel.Instance.GetCommand(ModuleIFCurren);
                    if (command != null) { SerialPortIF.Write(command.Command); }
                }
                StartConnectModule(ModuleIFCurren);
                CommandHandle.Instance.MappingCommandByKey(CommandKey.SSU, ModuleIFCurren, "", "", "", "", "");
                Stopwatch stopwatch = Stopwatch.StartNew();
                CommandInfo commandinfo = new CommandInfo();
                commandinfo.ISerialNumber = ModuleIFCurren.ISerialNo;
                while (ModuleIFCurren.SerialPort.IsOpen)
                {
                    try
                    {
                        waitHandle.WaitOne();
                        // Restarted after the wait, so time spent paused does not count toward the
                        // cycle.
                        stopwatch.Restart();
                        foreach (EJCounter item in ModuleIFCurren.ListEJCounter)
                        {
                            foreach (CH ch in item.ListCH)
                            {
                                // With counter ID 1 and channel ID 2 this builds GCT,012 before
                                // FormatCommand, giving one request per channel of every counter.
                                commandinfo.Command = String.Format("{0},{1}{2}{3}", "GCT", "0", item.EJCounterID, ch.ID);
                                commandinfo.Command = FormatCommand(commandinfo.Command);
                                ModuleIFCurren.SerialPort.Write(commandinfo.Command);
                            }
                        }
                        while (ModuleIFCurren.QueueCommandInfo.Count > 0)
                        {
                            CommandInfo command = null;
                            command = CommandModel.Instance.GetCommand(ModuleIFCurren);
                            if (command != null && !string.IsNullOrEmpty(command.Command)) { SerialPortIF.Write(command.Command); }
                        }
                        stopwatch.Stop();
                        double timespan = stopwatch.ElapsedMilliseconds;
                        // Pads each cycle to TIME_UPDATE_DATA ms, except while measuring without
                        // the logging timer, when it pads to 100 ms; a 30 ms cycle then sleeps 70
                        // ms. A cycle already over its target gets no delay.
                        if (MainScreenViewModel.CheckMeasuring)
                        {
                            if (MainScreenViewModel.isChecktimerLogging)
                            {
                                if (timespan < Convert.ToInt32(TIME_UPDATE_DATA)) Thread.Sleep(Convert.ToInt32(TIME_UPDATE_DATA) - Convert.ToInt32(timespan));
                            }
                            else
                            {
                                if (timespan < 100) Thread.Sleep(100 - Convert.ToInt32(timespan));
                            }
                        }
                        else
                        {
                            if (timespan < Convert.ToInt32(TIME_UPDATE_DATA)) Thread.Sleep(Convert.ToInt32(TIME_UPDATE_DATA) - Convert.ToInt32(timespan));
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failed cycle is logged and polling continues while the port stays
                        // open.
                        _logger.Info("SEND GCT " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Info("DoWork " + ex.Message);
            }
        }
        public void SendCommandinit(ModuleIF moduleIF)
        {
            try
            {
                if (moduleIF == null) return;
                // Queues the initial commands that the loop below sends one at a time.
                CommandHandle.Instance.MappingCommandInitial(moduleIF);
                bool isContinue = true;
                Stopwatch stopwatch = Stopwatch.StartNew();
                // Keeps sending queued commands until the counter list has the expected count; the
                // flag is checked before the send, so one more command may go out after the target
                // is met. A unit that has not reported its counters after 10 s gets its port closed,
                // which ends the connection; it can then be connected again from its menu.
                while (isContinue)
                {
                    if (moduleIF.ListEJCounter != null && moduleIF.ListEJCounter.Count == moduleIF.NumberEjCounter) { isContinue = false; }
                    if (stopwatch.ElapsedMilliseconds > 10000) { SerialPortIF.CloseComPort(moduleIF); return; }
                    var command = CommandModel.Instance.GetCommand(moduleIF);
                    if (command != null)
                    {
                        _logger.Info(string.Format("{0}  ==========SEND=========> {1}", moduleIF.ISerialNo, command.Command));
                        SerialPortIF.Write(command.Command);
                    }
                    else
                    {
                        // The queue was empty, so the loop waits 1 ms before checking the counter
                        // count and the timeout again.
                        Thread.Sleep(1);
                    }
                }
            }
            catch (Exception ex)
            {
                moduleIF = null;
                _logger.Error(ex.Message);
            }
        }
        public void SendCommandNetworkinit(ModuleIF moduleIF)
        {
            try
            {
                if (moduleIF == null) return;
                CommandHandle.Instance.MappingCommandNetworkInitial(moduleIF);
                bool isContinue = true;
                // Stops once the counter list exists and the queue is empty. Because the check
                // comes before GetCommand, one more take is tried after that. Unlike
                // SendCommandinit, this loop has no time limit.
                while (isContinue)
                {
                    if (moduleIF.ListEJCounter != null && moduleIF.QueueCommandInfo.Count == 0) { isContinue = false; }
                    var command = CommandModel.Instance.GetCommand(moduleIF);
                    if (command != null)
                    {
                        _logger.Info(string.Format("{0}  ==========SEND=========> {1}", moduleIF.ISerialNo, command.Command));
                        SerialPortIF.Write(command.Command);
                    }
                }
            }
            catch (Exception ex)
            {
                moduleIF = null;
                _logger.Error(ex.Message);
            }
        }
        public void SendCommandGetSetting(ModuleIF moduleIF)
        {
            try
            {
                // Only queues the PPM request with 01, 01 and the internal-info and settings
                // requests; DoWork's drain loop that follows writes them to the port.
                CommandHandle.Instance.MappingCommandByKey(CommandKey.PPM, moduleIF, "", "", "", "01", "01");
                CommandHandle.Instance.MappingCommand(CommandType.GETINFOINTERNAL, moduleIF);
                CommandHandle.Instance.MappingCommand(CommandType.GETSETTING, moduleIF);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }
    }
}
