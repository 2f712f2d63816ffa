using SyveDex.Entities;

namespace SyveDex.Services
{
    /// <summary>
    /// Queue of framed commands of each unit. The queue is locked: the sender thread takes from
    /// it while the UI adds to or clears it.
    /// </summary>
    public class CommandModel
    {
        private static readonly CommandModel instance = new CommandModel();

        private CommandModel()
        {
        }

        public static CommandModel Instance => instance;

        public void AddCommand(ModuleIF moduleIF, string command)
        {
            lock (moduleIF.QueueCommandInfo)
            {
                moduleIF.QueueCommandInfo.Enqueue(new CommandInfo { Command = command, ISerialNumber = moduleIF.ISerialNo });
            }
        }

        /// <summary>
        /// Takes the next queued command, or null when the queue is empty.
        /// </summary>
        public CommandInfo GetCommand(ModuleIF moduleIF)
        {
            if (moduleIF == null || moduleIF.QueueCommandInfo == null) return null;
            lock (moduleIF.QueueCommandInfo)
            {
                return moduleIF.QueueCommandInfo.Count > 0 ? moduleIF.QueueCommandInfo.Dequeue() : null;
            }
        }

        public void DeleteAllCommand(ModuleIF moduleIF)
        {
            if (moduleIF == null || moduleIF.QueueCommandInfo == null) return;
            lock (moduleIF.QueueCommandInfo)
            {
                moduleIF.QueueCommandInfo.Clear();
            }
        }
    }
}
