using SyveDex.Entities;
using SyveDex.Models;
using SyveDex.Settings;
using SyveDex.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using static SyveDex.Utilities.Utility;

namespace SyveDex.Services
{
    /// <summary>
    /// Builds the commands of a unit into its queue and hands each reply line to the matching
    /// MappingResponseModel method.
    /// </summary>
    public class CommandHandle
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly CommandHandle instance = new CommandHandle();
        private readonly Dictionary<CommandType, List<CommandKey>> dictionaryCommandUSB = new Dictionary<CommandType, List<CommandKey>>();

        private CommandHandle()
        {
            DefineGroupCommandSend(dictionaryCommandUSB);
        }

        public static CommandHandle Instance => instance;

        #region Commands

        private void AddCommands(ModuleIF moduleIF, string[] commands)
        {
            foreach (string command in commands)
            {
                CommandModel.Instance.AddCommand(moduleIF, FormatCommand(command));
            }
        }

        /// <summary>
        /// Queues FSE, FIV, FNM and FCI, which identify the unit and its counters.
        /// </summary>
        public void MappingCommandInitial(ModuleIF moduleIF)
        {
            string[] commands = new string[4];
            ArrayCommandInit(commands);
            AddCommands(moduleIF, commands);
        }

        /// <summary>
        /// Queues the reads of the network settings of an "EN" unit.
        /// </summary>
        public void MappingCommandNetworkInitial(ModuleIF moduleIF)
        {
            string[] commands = new string[6];
            ArrayCommandNetworkInit(commands);
            AddCommands(moduleIF, commands);
        }

        /// <summary>
        /// Queues every command of the group for each counter and channel, e.g. "GPR,0011". GPM is
        /// asked for every parameter number on CH1 and for the per-channel parameters 04, 06 and
        /// 07 on CH2.
        /// </summary>
        public void MappingCommand(CommandType commandType, ModuleIF moduleIF)
        {
            if (moduleIF == null || moduleIF.ListEJCounter == null || !dictionaryCommandUSB.TryGetValue(commandType, out List<CommandKey> keys)) return;
            foreach (EJCounter ejCounter in moduleIF.ListEJCounter)
            {
                foreach (CH ch in ejCounter.ListCH)
                {
                    string address = "0" + ejCounter.EJCounterID + ch.ID;
                    foreach (CommandKey key in keys)
                    {
                        if (key != CommandKey.GPM)
                        {
                            CommandModel.Instance.AddCommand(moduleIF, FormatCommand(key + "," + address));
                            continue;
                        }
                        foreach (PMNum_2 pmNum in Enum.GetValues(typeof(PMNum_2)))
                        {
                            if (ch.ID == 1 || pmNum == PMNum_2.PMNum_04 || pmNum == PMNum_2.PMNum_06 || pmNum == PMNum_2.PMNum_07)
                            {
                                CommandModel.Instance.AddCommand(moduleIF, FormatCommand(string.Format("{0},{1},{2:00}", key, address, (int)pmNum)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues "KEY,0[counter][channel]" followed by the non-empty data fields, e.g.
        /// ("PPM", "", "", "", "01", "01") gives "PPM,0011,01,01" for every channel. An empty
        /// counter or channel ID means every counter or channel of the unit.
        /// </summary>
        public void MappingCommandByKey(CommandKey commandKey, ModuleIF moduleIF, string ejCounterId, string chId, string data, string pmNum, string pmData)
        {
            if (moduleIF == null || moduleIF.ListEJCounter == null) return;
            string fields = string.Empty;
            foreach (string field in new[] { data, pmNum, pmData })
            {
                if (!string.IsNullOrEmpty(field)) fields += "," + field;
            }
            foreach (EJCounter ejCounter in moduleIF.ListEJCounter)
            {
                if (!string.IsNullOrEmpty(ejCounterId) && ejCounter.EJCounterID != ejCounterId) continue;
                foreach (CH ch in ejCounter.ListCH)
                {
                    if (!string.IsNullOrEmpty(chId) && ch.ID.ToString() != chId) continue;
                    CommandModel.Instance.AddCommand(moduleIF, FormatCommand(commandKey + ",0" + ejCounter.EJCounterID + ch.ID + fields));
                }
            }
        }

        #endregion

        #region Replies

        /// <summary>
        /// Dispatches one reply line on its first field; unknown keys (e.g. "PCL") are ignored.
        /// Count and limit replies also set the channel's error flag from their status field.
        /// </summary>
        public void MappingResponseModuleIF(ModuleIF moduleIF, string response)
        {
            try
            {
                string[] data = response.Trim().Split(Define.COMMA);
                if (!Enum.IsDefined(typeof(CommandKey), data[0]))
                {
                    return;
                }
                CommandKey commandKey = (CommandKey)Enum.Parse(typeof(CommandKey), data[0]);
                MappingResponseModel mapping = MappingResponseModel.Instance;
                switch (commandKey)
                {
                    case CommandKey.FSE:
                    case CommandKey.FIV:
                    case CommandKey.FNM:
                    case CommandKey.FCI:
                        mapping.MappingResponseInitial(moduleIF, commandKey, response);
                        break;
                    case CommandKey.FMA:
                    case CommandKey.FIM:
                    case CommandKey.FIP:
                    case CommandKey.FDM:
                    case CommandKey.FNK:
                    case CommandKey.FGW:
                        mapping.MappingResponseNetwork(moduleIF, commandKey, response);
                        break;
                    case CommandKey.GPR:
                    case CommandKey.GS1:
                    case CommandKey.GS2:
                    case CommandKey.GS3:
                    case CommandKey.GS4:
                        SetErrorData(moduleIF, response, data);
                        mapping.MappingResponseTolerance(moduleIF, commandKey, response);
                        break;
                    case CommandKey.GCT:
                        SetErrorData(moduleIF, response, data);
                        mapping.MappingResponseGCT(moduleIF, response);
                        break;
                    case CommandKey.GST:
                        mapping.MappingResponseGST(moduleIF, response);
                        break;
                    case CommandKey.GPM:
                        mapping.MappingResponseEjParam(moduleIF, response);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("MappingResponseModuleIF " + ex.Message);
            }
        }

        /// <summary>
        /// The last field is a hex status byte; bits 0 to 5 are the errors of DataError_2.
        /// </summary>
        private void SetErrorData(ModuleIF moduleIF, string response, string[] data)
        {
            CH ch = MappingResponseModel.Instance.GetCHUpdate(moduleIF, response, out string value, out EJCounterParameter parameter);
            if (ch != null && data.Length >= 5)
            {
                ch.ErrorDataC_8 = (int.Parse(ConvertHEXToDecimal(data[data.Length - 1].Trim())) & 0x3F) != 0;
            }
        }

        #endregion
    }
}
