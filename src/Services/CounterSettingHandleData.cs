using SyveDex.Entities;
using SyveDex.Helpers;
using System.Collections.Generic;

namespace SyveDex.Services
{
    /// <summary>
    /// Writes a settings dialog's commands straight to the unit's port; the poll loop, which
    /// would otherwise send the unit's queue, is paused while the dialog is open.
    /// </summary>
    public class CounterSettingHandleData : BaseClass
    {
        private readonly ModuleIF moduleIF;
        private readonly Queue<CommandInfo> queueCommandInfo;

        public CounterSettingHandleData(ModuleIF moduleIF, Queue<CommandInfo> queueCommandInfo)
        {
            this.moduleIF = moduleIF;
            this.queueCommandInfo = queueCommandInfo;
        }

        public void SendData()
        {
            while (queueCommandInfo.Count > 0)
            {
                CommandInfo commandInfo = queueCommandInfo.Dequeue();
                if (moduleIF.SerialPort != null && moduleIF.SerialPort.IsOpen && !string.IsNullOrEmpty(commandInfo.Command))
                {
                    moduleIF.SerialPort.Write(commandInfo.Command);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            queueCommandInfo.Clear();
            base.Dispose(disposing);
        }
    }
}
