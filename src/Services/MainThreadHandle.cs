using SyveDex.Entities;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace SyveDex.Services
{
    /// <summary>
    /// Starts the sender thread of each unit and stops its sender and reader threads.
    /// </summary>
    public class MainThreadHandle
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly MainThreadHandle instance = new MainThreadHandle();
        /// <summary>
        /// The running sender of each unit, by serial number.
        /// </summary>
        private static readonly Dictionary<string, ThreadSendData> threadsSendData = new Dictionary<string, ThreadSendData>();

        private MainThreadHandle()
        {
        }

        public static MainThreadHandle Instance => instance;

        /// <summary>
        /// Connects the unit: its sender opens the port, starts the reader, identifies the
        /// counters and polls them until the port closes.
        /// </summary>
        public void CreateNewIF(ModuleIF moduleIF)
        {
            ThreadSendData threadSendData = new ThreadSendData(moduleIF);
            threadSendData.ThreadIF.IsBackground = true;
            threadSendData.threadReadData.threadRead.IsBackground = true;
            lock (threadsSendData)
            {
                threadsSendData[moduleIF.ISerialNo] = threadSendData;
            }
            threadSendData.ThreadIF.Start();
        }

        /// <summary>
        /// Stops the unit's sender and reader threads, except the calling thread itself (a unit
        /// can be disconnected from its own reader), which ends on its own once the port is closed.
        /// </summary>
        public static void Arbort(ModuleIF moduleIF)
        {
            try
            {
                ThreadSendData threadSendData;
                lock (threadsSendData)
                {
                    if (moduleIF == null || !threadsSendData.TryGetValue(moduleIF.ISerialNo, out threadSendData)) return;
                    threadsSendData.Remove(moduleIF.ISerialNo);
                }
                // Wakes a paused sender so that it is not left waiting.
                threadSendData.waitHandle.Set();
                foreach (Thread thread in new[] { threadSendData.ThreadIF, threadSendData.threadReadData.threadRead })
                {
                    if (thread != Thread.CurrentThread && thread.IsAlive)
                    {
                        thread.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Arbort " + ex.Message);
            }
        }
    }
}
