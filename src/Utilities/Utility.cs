using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Schema;
using System.Xml.Serialization;
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Logging.Utilities;
using SyveDex.Models;
using SyveDex.Services;
using SyveDex.View.SubWindows;
using SyveDex.ViewModel;
using SyveDex.Xml.Common;
using log4net;

namespace SyveDex.Utilities
{
    /// <summary>
    /// Utility
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// _logger
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each member has an explicit integer from 0 to 5, so its numeric value stays fixed even
        /// if the members are reordered.
        /// </summary>
        public enum Error_1
        {
            Success = 0,
            Abnormal = 1,
            ContentcommandDataError = 2,
            LengthcommandDataError = 3,
            CommandNotDefine = 4,
            CommandRunError = 5
        }

        /// <summary>
        /// StatusCommunicationDevice status
        /// </summary>
        public enum StatusCommunicationDevice
        {
            /// <summary>
            /// Connect to the module - Comport.
            /// </summary>
            ConnectedDevice,

            /// <summary>
            /// Device is not connected by USB
            /// </summary>
            DisConnectDevice
        }

        /// <summary>
        /// StatusConnectComPort status
        /// </summary>
        public enum StatusConnectComPort
        {
            /// <summary>
            /// Connected
            /// </summary>
            ConnectedComport,

            /// <summary>
            /// Not connected yet
            /// </summary>
            NotConnectedyet,            

            /// <summary>
            /// Disconnected
            /// </summary>
            DisConnected
        }

        /// <summary>
        /// CommandKey
        /// </summary>
        public enum CommandKey
        {
            /// <summary>
            /// default command not excute
            /// </summary>
            DEFAULT,
            /// <summary>
            /// The keys take implicit values in declaration order after DEFAULT, which is 0, so GCT
            /// is 1; inserting a member renumbers every later key. Several key names also appear as
            /// the leading text of the command strings built below, such as FSE in ArrayCommandInit
            /// and FMA in ArrayCommandNetworkInit.
            /// </summary>
            GCT,
            GPR,
            GS1,
            GS2,
            GS3,
            GS4,
            GST,
            GER,
            GPM,
            GCF,
            FNM,
            FIV,
            FSE,
            FCI,
            SPR,
            SS1,
            SS2,
            SS3,
            SS4,
            SSU,
            SPK,
            PST,
            PZS,
            PKC,
            PEC,
            PCH,
            PDA,
            PPM,
            WDA,
            RST,

            // Networks
            FMA,
            FIM,
            FIP,
            FDM,
            FNK,
            FGW,

            // Networks
            WIM,
            WIP,
            WDM,
            WNK,
            WGW
        }

        /// <summary>
        /// Command Type
        /// </summary>
        public enum CommandType
        {
            /// <summary>
            /// CommandType INITIAL
            /// </summary>
            INITIAL,

            /// <summary>
            /// CommandType GETSETTING
            /// </summary>
            GETSETTING,

            /// <summary>
            /// CommandType GETINFOINTERNAL
            /// </summary>
            GETINFOINTERNAL,

            /// <summary>
            /// CommandType SETTING
            /// </summary>
            SETTING,

            /// <summary>
            /// CommandType GETDATACH
            /// </summary>
            GETDATACH,

            /// <summary>
            /// CommandType SETTING_GPM
            /// </summary>
            SETTING_GPM,

            /// <summary>
            /// CommandType SETTING_SS
            /// </summary>
            SETTINGSP_SS,

            /// <summary>
            /// CommandType SETTING_SPK
            /// </summary>
            SETTING_SPK,

            /// <summary>
            /// CommandType SETTING_PPM
            /// </summary>
            SETTING_PPM,

            /// <summary>
            /// CommandType SETTING_SSU
            /// </summary>
            SETTING_SSU,

            /// <summary>
            /// CommandType SETTING_RST
            /// </summary>
            SETTING_RST,
        }

        /// <summary>
        /// DataError _2
        /// </summary>
        public enum DataError_2
        {
            /// <summary>
            /// ErrorCommunication No CH
            /// </summary>
            ErrorCommunicationNoCH = 0,

            /// <summary>
            /// ErrorBusy SettingKey EJCounter
            /// </summary>
            ErrorBusySettingKeyEJCounter = 1,

            /// <summary>
            /// ErrorNotDetectStartingPointCH
            /// </summary>
            ErrorNotDetectStartingPointCH = 2,
            /// <summary>
            /// These explicit values continue the run of the documented members, so the enum covers
            /// every integer from 0 to 7 with no gap.
            /// </summary>
            ErrorAlarm = 3,
            ErrorHardware = 4,
            ErroAlarm_Hardware = 5,
            DefaultBitSix = 6,
            DefaultBitSeven = 7,
        }

        /// <summary>
        /// PMNum_2
        /// </summary>
        public enum PMNum_2
        {
            /// <summary>
            /// Each value equals the number in its member name. 2 and 21 have no member, so casting
            /// either number to this enum gives an unnamed value that Enum.IsDefined rejects.
            /// </summary>
            PMNum_01 = 1,
            PMNum_03 = 3,
            PMNum_04 = 4,
            PMNum_05 = 5,
            PMNum_06 = 6,
            PMNum_07 = 7,
            PMNum_08 = 8,
            PMNum_09 = 9,
            PMNum_10 = 10,
            PMNum_11 = 11,
            PMNum_12 = 12,
            PMNum_13 = 13,
            PMNum_14 = 14,
            PMNum_15 = 15,
            PMNum_16 = 16,
            PMNum_17 = 17,
            PMNum_18 = 18,
            PMNum_19 = 19,
            PMNum_20 = 20,
            PMNum_22 = 22
        }

        /// <summary>
        /// FormatCommand
        /// </summary>
        /// <param name="Command"></param>
        /// <returns>string</returns>
        public static string FormatCommand(object Command)
        {
            // A null command yields an empty string rather than a bare terminator.
            if (Command != null)
            {
                // Concatenation with a string calls the object's ToString, so any command object
                // works. For example, "GCT" becomes "GCT\r\n", the same terminator that
                // HandleDataReceive splits replies on.
                Command = Command + "\r\n";
                return Command.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// DefineGroupCommandSend
        /// </summary>
        /// <param name="dictionaryCommandUSB"></param>
        public static void DefineGroupCommandSend(Dictionary<CommandType, List<CommandKey>> dictionaryCommandUSB)
        {
            // Dictionary.Add throws ArgumentException when a key is already present, so this
            // method can fill a given dictionary only once. A null dictionary is skipped silently.
            if (dictionaryCommandUSB != null)
            { 
                // Four groups result: GETDATACH holds only GCT, GETSETTING holds GPR and GS1 to
                // GS4, GETINFOINTERNAL holds GST and GPM, and SETTING holds eleven write keys.
                // INITIAL and the SETTING_ variants get no entry from this method.
                dictionaryCommandUSB.Add(CommandType.GETDATACH, new List<CommandKey> { CommandKey.GCT });
                dictionaryCommandUSB.Add(CommandType.GETSETTING, new List<CommandKey> { CommandKey.GPR, CommandKey.GS1, CommandKey.GS2, CommandKey.GS3, CommandKey.GS4 });
                dictionaryCommandUSB.Add(CommandType.GETINFOINTERNAL, new List<CommandKey> { CommandKey.GST, CommandKey.GPM });
                dictionaryCommandUSB.Add(CommandType.SETTING, new List<CommandKey> { CommandKey.SPR, CommandKey.SS1, CommandKey.SS2, CommandKey.SS3, CommandKey.SS4, CommandKey.PST, CommandKey.PZS, CommandKey.PKC, CommandKey.PEC, CommandKey.PDA, CommandKey.WDA });
            }
        }

        /// <summary>
        /// ArrayCommandInit
        /// </summary>
        /// <param name="arrayCommandInit"></param>
        public static void ArrayCommandInit(string [] arrayCommandInit)
        {
            // The array must already have at least four slots, or the writes throw
            // IndexOutOfRangeException; a null array is skipped. Slots 0 to 3 are overwritten and
            // any later slots are left alone.
            if (arrayCommandInit != null)
            {
                // Each entry is a CommandKey name followed by fixed argument text. It carries no
                // terminator; FormatCommand appends one.
                arrayCommandInit[0] = "FSE,00x0";
                arrayCommandInit[1] = "FIV,00x0";
                arrayCommandInit[2] = "FNM,00x0";
                arrayCommandInit[3] = "FCI,00x0";
            }
        }

        /// <summary>
        /// ArrayCommandNetworkInit
        /// </summary>
        /// <param name="arrayCommandNetworkInit"></param>
        public static void ArrayCommandNetworkInit(string[] arrayCommandNetworkInit)
        {
            // Same pattern as ArrayCommandInit, but the array needs at least six slots, one for
            // each of FMA, FIM, FIP, FDM, FNK and FGW.
            if (arrayCommandNetworkInit != null)
            {
                arrayCommandNetworkInit[0] = "FMA,00x0";
                arrayCommandNetworkInit[1] = "FIM,00x0";
                arrayCommandNetworkInit[2] = "FIP,00x0";
                arrayCommandNetworkInit[3] = "FDM,00x0";
                arrayCommandNetworkInit[4] = "FNK,00x0";
                arrayCommandNetworkInit[5] = "FGW,00x0";
            }
        }

        /// <summary>
        /// SetStatusIF
        /// </summary>
        /// <param name="statusCommunicationDevice"></param>
        /// <param name="statusConnectComPort"></param>
        /// <param name="iSerialNo"></param>
        public static void SetStatusIF(StatusCommunicationDevice statusCommunicationDevice, StatusConnectComPort statusConnectComPort, string iSerialNo)
        {
            // SingleOrDefault throws InvalidOperationException if two connected modules share the
            // serial number, and a module whose ISerialNo is null throws NullReferenceException
            // inside the predicate. Neither exception is caught here.
            var module = ThreadCheckUSB.GetlistModuleIFConnect().SingleOrDefault(t => t.ISerialNo.Equals(iSerialNo));
            // When no connected module matches the serial number, both statuses are dropped
            // without notice.
            if (module != null)
            {
                module.StatusCommunicationDevice = statusCommunicationDevice;
                module.StatusConnectComPort = statusConnectComPort;
            }
        }

        /// <summary>
        /// HandleDataReceive
        /// </summary>
        /// <param name="response"></param>
        /// <param name="dataReceivehandle"></param>
        public static void HandleDataReceive(ref string response, out string[] dataReceivehandle)
        {
            // The out array stays null when the input is empty or contains no terminator, so
            // callers must check it for null. In that case response is left untouched and keeps
            // accumulating until a terminator arrives.
            dataReceivehandle = null;
            var commandSeperator = new string[] { "\r\n" };
            try
            {
                if (string.IsNullOrEmpty(response))
                {
                    return;
                }

                // Check data is continuous
                if (response.IndexOf("\r\n") >= 0)
                {
                    // The last element of the split is the unterminated tail, or an empty string
                    // when the buffer ends with "\r\n". It stays in response for the next read,
                    // and only the complete lines are handed out. Example: "A\r\nB\r\nC" leaves
                    // "C", and dataReceivehandle holds "A", "B".
                    dataReceivehandle = response.Split(commandSeperator, StringSplitOptions.None);
                    response = dataReceivehandle[dataReceivehandle.Length - 1];
                    Array.Resize(ref dataReceivehandle, dataReceivehandle.Length - 1);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ConvertHEXtoBinary
        /// </summary>
        /// <param name="hexstr"></param>
        /// <returns></returns>
        public static string ConvertHEXtoBinary(string hexstr)
        {
            // Each hex digit expands to exactly four binary digits, and PadLeft keeps the leading
            // zeros. For example, "A3" gives "1010" + "0011" = "10100011". A non-hex character
            // makes Convert.ToInt32 throw FormatException, which is not caught.
            string binarystr = string.Empty;
            if (!string.IsNullOrEmpty(hexstr))
            {
                binarystr = string.Join(string.Empty,
                            hexstr.Select(
                               c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0')
                            ));
            }
            return binarystr;
        }

        /// <summary>
        /// ConvertHEXToDecimal
        /// </summary>
        /// <param name="decimalParam"></param>
        /// <returns></returns>
        public static string ConvertHEXToDecimal(string decimalParam)
        {
            // Empty or null input returns "-1" instead of throwing. For example, "1F" gives "31".
            int intValue = -1;
            if (!string.IsNullOrEmpty(decimalParam))
            {
                // HexNumber parses up to eight hex digits as a two's-complement int, so "FFFFFFFF"
                // also returns "-1". Input with more than eight significant digits throws
                // OverflowException, and a "0x" prefix or other non-hex text throws
                // FormatException.
                intValue = int.Parse(decimalParam, System.Globalization.NumberStyles.HexNumber);
            }

            return intValue.ToString();
        }

        /// <summary>
        /// Compare paramaters
        /// </summary>
        /// <param name="moduleIF"></param>
        public static void CompartInfoIFWithFileSetting(ModuleIF moduleIF)
        {
            // The steps run in a fixed order. First comes an extra reload for serial numbers in
            // the RST list, then a full reload of the XML folders, then name copying and parameter
            // comparison against the setting list, and finally the channel names. Any exception
            // ends here in the log, including one rethrown by CompartEJparam.
            try
            {
                if (moduleIF == null)
                {
                    return;
                }

                // Need reload setting file after
                if (XmlStaticData.ISerinumberRunRST.Contains(moduleIF.ISerialNo))
                {
                    // After this reload the serial number leaves ISerinumberRunRST, so the extra
                    // reload happens once for each entry added to that list.
                    Utility.ReLoadXmlFiles();
                    XmlStaticData.ISerinumberRunRST.Remove(moduleIF.ISerialNo);
                }

                if (moduleIF != null && moduleIF.ListEJCounter != null)
                {
                    // The last counter and its last channel are taken by index. An empty
                    // ListEJCounter or ListCH makes that index -1 and throws
                    // ArgumentOutOfRangeException, which the outer catch logs.
                    EJCounter eJCounter = moduleIF.ListEJCounter[moduleIF.ListEJCounter.Count - 1];
                    CH oCH = null;

                    if (eJCounter == null || eJCounter.ListCH == null)
                    {
                        return;
                    }

                    // oCH is the last channel of the last counter, and its S4 text decides below
                    // whether parameter comparison runs.
                    oCH = eJCounter.ListCH[eJCounter.ListCH.Count - 1];

                    // The read list is cleared immediately before the folder reload, and the
                    // setting list is queried only after that reload.
                    ThreadCheckUSB.listModuleIFReadXML.Clear();
                    ReLoadXmlFiles();

                    // The setting list is fetched anew on each access. A null or empty list skips
                    // name copying and comparison, but GetChNameFromXmlFileSetting still runs
                    // afterwards.
                    if (ThreadCheckUSB.GetlistModuleIFSetting() != null && ThreadCheckUSB.GetlistModuleIFSetting().Count > 0)
                    {
                        foreach (ModuleIF item in ThreadCheckUSB.GetlistModuleIFSetting())
                        {
                            // Every setting module with the same serial number is processed, not
                            // only the first one. If the setting list holds duplicates, each
                            // applies in turn and the last one's names remain.
                            if (moduleIF.ISerialNo.Equals(item.ISerialNo))
                            {
                                moduleIF.Name = item.Name;

                                foreach (EJCounter eJCounter1 in moduleIF.ListEJCounter)
                                {
                                    foreach (EJCounter eJCounter2 in item.ListEJCounter)
                                    {
                                        // Counters pair by EJCounterID. A counter with no partner
                                        // in the setting module keeps its current name.
                                        if (eJCounter1.EJCounterID.Equals(eJCounter2.EJCounterID))
                                        {
                                            eJCounter1.Name = eJCounter2.Name;
                                        }
                                    }
                                }

                                // Only compare KI
                                if (!string.IsNullOrEmpty(oCH.S4))
                                {
                                    // If S4 is empty, names are still copied but no mismatch
                                    // message can appear for this module.
                                    CompartEJparam(moduleIF, item);
                                }
                            }
                        }
                    }

                    // Channel names are copied here because CommpartCH may have stopped before it
                    // reached every channel.
                    GetChNameFromXmlFileSetting(moduleIF);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("CompartInfoIFWithFileSetting " + ex.Message);
            }
        }

        /// <summary>
        /// CompartEJparam
        /// </summary>
        /// <param name="moduleIFCommand"></param>
        /// <param name="moduleIFSetting"></param>
        private static void CompartEJparam(ModuleIF moduleIFCommand, ModuleIF moduleIFSetting)
        {
            // Counters pair by EJCounterID across the two modules. The first difference found, in
            // counter parameters or in a channel, shows one message and ends the whole method.
            // Later counters are therefore neither compared nor flagged.
            try
            {
                foreach (EJCounter eJCounterCommand in moduleIFCommand.ListEJCounter)
                {
                    foreach (EJCounter eJCounterSetting in moduleIFSetting.ListEJCounter)
                    {
                        if (eJCounterCommand.EJCounterID.Equals(eJCounterSetting.EJCounterID))
                        {
                            // Compare information EJcounter
                            if (!eJCounterCommand.parameterEJ.Equals(eJCounterSetting.parameterEJ))
                            {
                                // Display message box
                                MessageBoxView.DisplayMessageBoxOfKey("MainScreenCompartparameterEJInfo", moduleIFCommand.ISerialNo, false);
                                // Only the command-side counter is flagged; the setting module is
                                // left unchanged.
                                eJCounterCommand.CompareResultIsEqual = false;
                                return;
                            }

                            // Compare information CHs
                            if (CommpartCH(eJCounterCommand.ListCH, eJCounterSetting.ListCH, eJCounterCommand))
                            {
                                // A true result means CommpartCH has already shown its own message
                                // and flagged the counter. Returning here avoids a second message
                                // for the same module.
                                return;
                            }
                        }
                    }
                }

                return;
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// CommpartCH
        /// </summary>
        /// <param name="listCHCommand"></param>
        /// <param name="listCHConfig"></param>
        /// <returns></returns>
        private static bool CommpartCH(List<CH> listCHCommand, List<CH> listCHConfig, EJCounter eJCounter = null)
        {
            // Every channel in one list is compared with every channel in the other, and a pair
            // counts only when the IDs match. Within a pair, the name is copied before the
            // equality test, so setting names reach command channels only up to the first
            // difference. The method returns true when a difference was found and reported, and
            // false when all matching pairs compared equal or a list was empty.
            try
            {
                foreach (var itemCHCommand in listCHCommand)
                {
                    foreach (var itemCHConfig in listCHConfig)
                    {
                        if (itemCHCommand.ID == itemCHConfig.ID)
                        {
                            itemCHCommand.Name = itemCHConfig.Name;
                        }
                        
                        if (itemCHCommand.ID.Equals(itemCHConfig.ID) && !itemCHCommand.Equals(itemCHConfig))
                        {
                            // The message is keyed by the command channel's serial number. It
                            // appears at most once per call because the method returns right after
                            // it.
                            MessageBoxView.DisplayMessageBoxOfKey("MainScreenCompartCHInfo", itemCHCommand.iSerialNumber, false);
                            // The counter argument is optional. Without it the difference is
                            // reported but not recorded on any counter.
                            if (eJCounter != null)
                            {
                                eJCounter.CompareResultIsEqual = false;
                            }
                         
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return false;
        }

        /// <summary>
        /// SaveFileSettingIF
        /// </summary>
        /// <param name="moduleIF"></param>
        public static void SaveFileSettingIF(ModuleIF moduleIF)
        {
            try
            {
                if (moduleIF == null)
                {
                    return;
                }

                // The folder name is the module's serial number, which ReLoadXmlFiles later reads
                // back as each device's serial. For example, serial "ABC" is saved under
                // FOLDER_IF_PATH\ABC.
                string folderPath = XmlConstant.FOLDER_IF_PATH + "\\" + moduleIF.ISerialNo;
                // Directory.CreateDirectory also creates missing parent folders, so FOLDER_IF_PATH
                // does not have to exist yet.
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // The module is converted to its XML form and then written. Failures in either
                // step are only logged, so callers are not told whether the file was saved.
                XMLHelper.Instance.WriteIFDeviceDataToXml(DataExtensionConverter.ConvertToXmlModuleIF(moduleIF, true), folderPath, moduleIF.ISerialNo);
            }
            catch (Exception ex)
            {
                _logger.Error("SaveFileSettingIF " + ex.Message);
            }
        }

        /// <summary>
        /// Registers a connected module's channels with the main screen, then calls XMLHelper for
        /// its serial number, then compares it with the setting files. AddCHToList runs before the
        /// null check, so it also receives a null module. Exceptions are rethrown to the caller,
        /// although CompartInfoIFWithFileSetting logs its own.
        /// </summary>
        public static void StartConnectModule(ModuleIF moduleIF)
        {
            try
            {
                MainScreenViewModel.AddCHToList(moduleIF);

                if (moduleIF != null)
                {
                    XMLHelper.Instance.GetIFDeviceFromXmlData(moduleIF.ISerialNo, false);
                }

                // Comparing data from the config file
                CompartInfoIFWithFileSetting(moduleIF);
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Disconnect
        /// </summary>
        /// <param name="isNotSaveData">Skip saving data to xml file when disconnecting</param>
        public static void DisConnectModuleIF(ModuleIF moduleIF, bool isNotSaveData = false, bool exitApp = false)
        {
            // The work is split into two phases. Under a lock on the module, queued commands are
            // dropped, PPM commands are written, and for a DisConnectDevice module its channels
            // leave the main-screen list. After the lock, the settings are saved, the port is
            // closed, the values are reset and MainThreadHandle.Arbort is called.
            try
            {
                if (moduleIF == null)
                {
                    return;
                }
                
                lock (moduleIF)
                {
                    moduleIF.waitHandle.Reset();
                    CommandModel.Instance.DeleteAllCommand(moduleIF);
                
                    foreach (var item in moduleIF.ListEJCounter ?? new List<EJCounter>())
                    {
                        foreach (var itemCH in item.ListCH)
                        {
                            // PPM - ppmCommand
                            string ppm = string.Format("PPM,0{0}{1},01,00", item.EJCounterID, itemCH.ID);
                            // The PPM text is built from the counter ID and the channel ID. For
                            // example, counter "01" and channel 2 give "PPM,0012,01,00", and
                            // FormatCommand adds the terminator.
                            ppm = FormatCommand(ppm);

                            // Commands are written only while the port is open; a closed or null
                            // port skips them silently. Each write is followed by a 100 ms pause,
                            // so consecutive PPM commands are spaced at least that far apart.
                            if (moduleIF.SerialPort != null && moduleIF.SerialPort.IsOpen)
                            {
                                moduleIF.SerialPort.Write(ppm);
                                Thread.Sleep(100);
                            }
                        }
                    }

                    // Channels are removed from the shared list only when the device status is
                    // DisConnectDevice. A module closed for another reason keeps its channels
                    // listed.
                    if (moduleIF.StatusCommunicationDevice == StatusCommunicationDevice.DisConnectDevice)
                    {
                        // This thread holds the lock on the shared list across Dispatcher.Invoke.
                        // Invoke runs the removal synchronously on the UI thread, so the list
                        // stays locked until the UI thread finishes.
                        lock (MainScreenViewModel.listChAndCHArithmetics)
                        {
                            Application.Current.Dispatcher.Invoke(delegate
                            {
                                foreach (var EJ in moduleIF.ListEJCounter ?? new List<EJCounter>())
                                {
                                    foreach (var ch in EJ.ListCH)
                                    {
                                        // Walking the indexes from the end keeps the remaining
                                        // indexes valid after each RemoveAt. Every entry whose ID
                                        // matches is removed, duplicates included.
                                        for (int i = MainScreenViewModel.listChAndCHArithmetics.Count - 1; i >= 0; i--)
                                        {
                                            if (ch.ID_IFEJForCH.Equals(MainScreenViewModel.listChAndCHArithmetics[i].ID_IFEJForCH))
                                            {
                                                _logger.Debug(string.Format("REMOVE {0}", MainScreenViewModel.listChAndCHArithmetics[i].ID_IFEJForCH));
                                                MainScreenViewModel.listChAndCHArithmetics.RemoveAt(i);
                                            }
                                        }
                                    }
                                }
                            });
                        }
                    }
                }

                // Saving happens before ListEJCounter is set to null below, so the written file
                // still contains the counters and channels.
                if (!isNotSaveData)
                {
                    SaveFileSettingIF(moduleIF);
                }
                
                // The port is closed only after the PPM writes above, which need it open.
                moduleIF.SerialPort.CloseComPort(moduleIF);

                foreach (var item in moduleIF.ListEJCounter ?? new List<EJCounter>())
                {
                    foreach (var itemCH in item.ListCH)
                    {
                        // Every channel shows "No CH" after a disconnect, the same text that
                        // CaculationValueCHArithmetic shows when an arithmetic channel has no
                        // source list.
                        itemCH.ValueCount = "No CH";
                    }
                }

                if (moduleIF.StatusCommunicationDevice == StatusCommunicationDevice.DisConnectDevice)
                {
                    // Only a DisConnectDevice module loses its counter list. Other modules keep
                    // their counters, now holding "No CH" values.
                    moduleIF.ListEJCounter = null;
                }

                try
                {
                    // Arbort is skipped when the application is exiting. An exception from Arbort
                    // is logged and does not stop the rest of the disconnect.
                    if (!exitApp)
                    {
                        MainThreadHandle.Arbort(moduleIF);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("DisConnectModuleIF " + ex.Message);
                }

                // The one-second sleep blocks the calling thread after every disconnect that gets
                // this far. Errors earlier in the method skip the pause and are logged at Info
                // level.
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                _logger.Info("DisConnectModuleIF " + ex.Message);
            }
        }

        /// <summary>
        /// ReLoadXmlFiles
        /// </summary>
        public static void ReLoadXmlFiles()
        {
            // Each subfolder of FOLDER_IF_PATH is treated as one device, with the folder name as
            // its serial number, matching the layout SaveFileSettingIF writes. Files directly in
            // the root folder are ignored. No exceptions are caught here, so I/O errors reach the
            // caller.
            XMLHelper xMLHelper = XMLHelper.Instance;

            // Creating the root folder first means GetDirectories does not throw
            // DirectoryNotFoundException when the root is missing; it returns an empty array and
            // nothing is loaded.
            if (!Directory.Exists(XmlConstant.FOLDER_IF_PATH))
            {
                Directory.CreateDirectory(XmlConstant.FOLDER_IF_PATH);
            }

            string[] folders = Directory.GetDirectories(XmlConstant.FOLDER_IF_PATH);
            foreach (var folderPath in folders)
            {
                string ISerialNo = new DirectoryInfo(folderPath).Name;
                xMLHelper.GetIFDeviceFromXmlData(ISerialNo, false);
            }
        }


        /// <summary>
        /// GetModuleIFandEjcounterByID_IFEJForChOfChanel
        /// </summary>
        /// <param name="id_IFEJforCH"></param>
        /// <param name="moduleIFSelected"></param>
        /// <param name="ejcounterSelectedId"></param>
        /// <param name="chanelSelected"></param>
        public static void GetModuleIFandEjcounterByID_IFEJForChOfChanel(string id_IFEJforCH, out ModuleIF moduleIFSelected, out string ejcounterSelectedId, out CH chanelSelected)
        {
            // All outputs get defaults first, so every return path leaves them defined: null
            // module, null channel and an empty counter ID.
            string iFId = "";
            int chId = 0;
            EJCounter ejcounterSelected = null;
            moduleIFSelected = null;
            chanelSelected = null;
            ejcounterSelectedId = "";

            try
            {
                ObservableCollection<ModuleIF> listModuleIFConnect = ThreadCheckUSB.GetlistModuleIFConnect();

                if (string.IsNullOrEmpty(id_IFEJforCH))
                {
                    return;
                }

                int val;
                // The ID must be exactly four characters that int.TryParse accepts, so a leading
                // sign or surrounding space also passes. For example, "1012" splits into module
                // "1", counter "01" and channel 2.
                if (id_IFEJforCH.Length != 4 || listModuleIFConnect == null || !int.TryParse(id_IFEJforCH, out val))
                {
                    return;
                }

                iFId = id_IFEJforCH.Substring(0, 1);
                // ejcounterSelectedId keeps these two characters even when no counter with that ID
                // exists.
                ejcounterSelectedId = id_IFEJforCH.Substring(1, 2);

                int.TryParse(id_IFEJforCH.Substring(3, 1), out chId);

                // The loops do not stop at a match, so when several modules, counters or channels
                // match, the last one wins. moduleIFSelected is set as soon as a module ID
                // matches, even if no channel matches later.
                foreach (var module in listModuleIFConnect)
                {
                    if (module.IFModuleID == iFId)
                    {
                        moduleIFSelected = module;
                        if (moduleIFSelected != null && moduleIFSelected.ListEJCounter != null)
                        {
                            foreach (var ejcounter in moduleIFSelected.ListEJCounter)
                            {
                                if (ejcounter.EJCounterID == ejcounterSelectedId)
                                {
                                    ejcounterSelected = ejcounter;
                                    if (ejcounterSelected != null && ejcounterSelected.ListCH != null)
                                    {
                                        foreach (var chanel in ejcounterSelected.ListCH)
                                        {
                                            if (chanel.ID == chId)
                                            {
                                                chanelSelected = chanel;
                                                // The found channel is modified in place: its Unit
                                                // is overwritten with the counter's Param_22.
                                                chanelSelected.Unit = ejcounterSelected.parameterEJ.Param_22;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                _logger.Error(@"GetModuleIFandEjcounterByID_IFEJForChOfChanel " + EX.Message);
            }
        }

        /// <summary>
        /// Parses the ID the same way as the method above, then copies Name, PeakmodeDisplay and
        /// Peakmode from the matching connected channel into the given CH. When no channel matches,
        /// the given CH is left unchanged. A null chanelSelected throws only once a match is found,
        /// and that exception is logged.
        /// </summary>
        public static void GetChanelByID_IfEjForCh(string id_IFEJforCH, CH chanelSelected)
        {
            string iFId = "";
            int chId = 0;
            EJCounter ejcounterSelected = null;
            string ejcounterSelectedId = "";

            try
            {
                ObservableCollection<ModuleIF> listModuleIFConnect = ThreadCheckUSB.GetlistModuleIFConnect();

                if (string.IsNullOrEmpty(id_IFEJforCH))
                {
                    return;
                }

                int val;
                if (id_IFEJforCH.Length != 4 || listModuleIFConnect == null || !int.TryParse(id_IFEJforCH, out val))
                {
                    return;
                }

                iFId = id_IFEJforCH.Substring(0, 1);
                ejcounterSelectedId = id_IFEJforCH.Substring(1, 2);

                int.TryParse(id_IFEJforCH.Substring(3, 1), out chId);

                foreach (var module in listModuleIFConnect)
                {
                    if (module.IFModuleID == iFId)
                    {
                        if (module != null && module.ListEJCounter != null)
                        {
                            foreach (var ejcounter in module.ListEJCounter)
                            {
                                if (ejcounter.EJCounterID == ejcounterSelectedId)
                                {
                                    ejcounterSelected = ejcounter;
                                    if (ejcounterSelected != null && ejcounterSelected.ListCH != null)
                                    {
                                        foreach (var chanel in ejcounterSelected.ListCH)
                                        {
                                            if (chanel.ID == chId)
                                            {
                                                chanelSelected.Name = chanel.Name;
                                                chanelSelected.PeakmodeDisplay = chanel.PeakmodeDisplay;
                                                chanelSelected.Peakmode = chanel.Peakmode;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                _logger.Error(@"GetModuleIFandEjcounterByID_IFEJForChOfChanel " + EX.Message);
            }
        }

        /// <summary>
        /// Sorting goes through a copy because ObservableCollection has no in-place sort. Clearing
        /// and refilling keeps the same collection instance, so references held elsewhere stay
        /// valid. Its change events report one reset followed by one add per item.
        /// </summary>
        public static void SortObservableCollection(ObservableCollection<CH> listSort)
        {
            try
            {
                if (listSort != null && listSort.Count > 0)
                {
                    List<CH> sortChanel = new List<CH>();
                    foreach (var item in listSort)
                    {
                        sortChanel.Add(item);
                    }

                    // OrderBy is stable and compares ID_IFEJForCH as strings with the default
                    // comparer. For four-digit IDs this matches numeric order, for example "1012"
                    // before "1021".
                    sortChanel = sortChanel.OrderBy(c => c.ID_IFEJForCH).ToList();
                    listSort.Clear();

                    foreach (var item in sortChanel)
                    {
                        listSort.Add(item);
                    }
                }
            }
            catch (Exception EX)
            {
                _logger.Error(@"SortObservableCollection CH" + EX.Message);
            }
        }

        /// <summary>
        /// Same copy, sort and refill as the CH overload, applied to arithmetic channels.
        /// </summary>
        public static void SortObservableCollection(ObservableCollection<CHArithmetic> listSort)
        {
            try
            {
                if (listSort != null && listSort.Count > 0)
                {
                    List<CHArithmetic> sortList = new List<CHArithmetic>();
                    foreach (var item in listSort)
                    {
                        sortList.Add(item);
                    }

                    sortList = sortList.OrderBy(c => c.ID_IFEJForCH).ToList();
                    listSort.Clear();

                    foreach (var item in sortList)
                    {
                        listSort.Add(item);
                    }
                }
            }
            catch (Exception EX)
            {
                _logger.Error(@"SortObservableCollection CHArithmetic " + EX.Message);
            }
        }

        /// <summary>
        /// DefineDisplayValueCountOfCH
        /// </summary>
        /// <param name="chUpdate"></param>
        /// <param name="dataMapping"></param>
        public static void DefineDisplayValueCountOfCH(CH chUpdate, string dataMapping, EJCounterParameter eJCounterParameter)
        {
            // Writes the formatted result into chUpdate.ValueCount through DefineFormatValue; the
            // scaling rules are described there.
            try
            {
                DefineFormatValue(chUpdate, dataMapping, eJCounterParameter);
            }
            catch (Exception Ex)
            {
                _logger.Error(@"DefineDisplayValueCountOfCH " + Ex.Message);
            }
        }

        /// <summary>
        /// DefineFormatValue
        /// </summary>
        /// <param name="chUpdate"></param>
        /// <param name="dataMapping"></param>
        public static void DefineFormatValue(CH chUpdate, string dataMapping, EJCounterParameter eJCounterParameter)
        {
            double value = 0;

            try
            {
                // A null parameter, a null channel or empty text leaves the channel untouched.
                if (eJCounterParameter != null && chUpdate != null && !string.IsNullOrEmpty(dataMapping))
                {
                    // Not display value
                    if (chUpdate.ErrorDataC_8 && dataMapping.Contains("2147483647"))
                    {
                        // When the channel's ErrorDataC_8 flag is set and the text contains
                        // "2147483647", the previous ValueCount is kept.
                        return;
                    }

                    // Supress continued
                    if (!string.IsNullOrEmpty(chUpdate.Preset) && Convert.ToInt32(chUpdate.Preset.Replace(".", "")) != 0 && chUpdate.ValueCount.Equals("2147483647"))
                    {
                        // The test checks the channel's current ValueCount, not the incoming text.
                        // For example, Preset "1.500" becomes 1500, which is non-zero, so a
                        // ValueCount of "2147483647" is replaced by "1.500". A Preset that is not
                        // an integer once its dots are removed makes Convert.ToInt32 throw, and
                        // the exception is logged.
                        chUpdate.ValueCount = chUpdate.Preset;                        
                        return;
                    }

                    // Example for "01": dataMapping "12345678" on channel 1 with Param_04_A "00"
                    // gives 1.2345678, shown as "1.2346"; with "03" it is shown as "1.234568".
                    // Formatting uses the current culture, so the decimal separator can vary.
                    if (eJCounterParameter.Param_22.Equals("01"))
                    {
                        #region 01

                        if (chUpdate.ID == 1)
                        {
                            switch (eJCounterParameter.Param_04_A)
                            {
                                case "00":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    chUpdate.ValueCount = string.Format("{0:0.0000}", value);
                                    break;

                                case "01":
                                case "02":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    chUpdate.ValueCount = string.Format("{0:0.00000}", value);
                                    break;

                                case "03":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    chUpdate.ValueCount = string.Format("{0:0.000000}", value);
                                    break;
                            }
                        }
                        else
                        {
                            switch (eJCounterParameter.Param_04_B)
                            {
                                case "00":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    chUpdate.ValueCount = string.Format("{0:0.0000}", value);
                                    break;
                                case "01":
                                case "02":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    chUpdate.ValueCount = string.Format("{0:0.00000}", value);
                                    break;
                                case "03":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    chUpdate.ValueCount = string.Format("{0:0.000000}", value);
                                    break;
                            }
                        }

                        #endregion
                    }
                    else
                    {
                        #region 02

                        // Example for any other Param_22: "12345678" on channel 1 with Param_04_A
                        // "01" gives 123.45678, shown as "123.457"; with "02" or "03" it is shown
                        // as "123.4568".
                        if (chUpdate.ID == 1)
                        {
                            switch (eJCounterParameter.Param_04_A)
                            {
                                case "00":
                                case "01":
                                    value = Convert.ToDouble(dataMapping) / 100000d;
                                    chUpdate.ValueCount = string.Format("{0:0.000}", value);
                                    break;

                                case "02":
                                case "03":
                                    value = Convert.ToDouble(dataMapping) / 100000d;
                                    chUpdate.ValueCount = string.Format("{0:0.0000}", value);
                                    break;
                            }
                        }
                        else
                        {
                            switch (eJCounterParameter.Param_04_B)
                            {
                                case "00":
                                case "01":
                                    value = Convert.ToDouble(dataMapping) / 100000d;
                                    chUpdate.ValueCount = string.Format("{0:0.000}", value);
                                    break;

                                // For channels other than 1, "02" and "03" give the same four
                                // decimal places, matching the combined "02"/"03" case of channel
                                // 1.
                                case "02":
                                    value = Convert.ToDouble(dataMapping) / 100000d;
                                    chUpdate.ValueCount = string.Format("{0:0.0000}", value);
                                    break;

                                case "03":
                                    value = Convert.ToDouble(dataMapping) / 100000d;
                                    chUpdate.ValueCount = string.Format("{0:0.0000}", value);
                                    break;
                            }
                        }
                        #endregion
                    }

                    dataMapping = chUpdate.ValueCount;
                    return;
                }
            }
            catch (Exception Ex)
            {
                _logger.Error(@"DefineFormatValue " + Ex.Message);
            }
        }

        public static void FomartS1S4(CH chUpdate, ref string dataMapping, EJCounterParameter eJCounterParameter)
        {
            try
            {
                // Applies the same scaling and decimal rules as DefineFormatValue, but returns the
                // text through dataMapping and leaves the channel untouched. There is no Preset
                // handling here.
                double value = 0;
                string valueDisplay = string.Empty;

                if (eJCounterParameter != null && chUpdate != null && !string.IsNullOrEmpty(dataMapping))
                {
                    // Not display value
                    if (chUpdate.ErrorDataC_8 && dataMapping.Contains("2147483647"))
                    {
                        // On this early return, after an exception, or when any input is null or
                        // empty, dataMapping keeps its original text.
                        return;
                    }

                    if (eJCounterParameter.Param_22.Equals("01"))
                    {
                        #region 01

                        if (chUpdate.ID == 1)
                        {
                            switch (eJCounterParameter.Param_04_A)
                            {
                                case "00":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    valueDisplay = string.Format("{0:0.0000}", value);
                                    break;

                                case "01":
                                case "02":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    valueDisplay = string.Format("{0:0.00000}", value);
                                    break;

                                case "03":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    valueDisplay = string.Format("{0:0.000000}", value);
                                    break;
                            }
                        }
                        else
                        {
                            switch (eJCounterParameter.Param_04_B)
                            {
                                case "00":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    valueDisplay = string.Format("{0:0.0000}", value);
                                    break;
                                case "01":
                                case "02":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    valueDisplay = string.Format("{0:0.00000}", value);
                                    break;
                                case "03":
                                    value = Convert.ToDouble(dataMapping) / 10000000d;
                                    valueDisplay = string.Format("{0:0.000000}", value);
                                    break;
                            }
                        }

                        #endregion
                    }
                    else
                    {
                        #region 02

                        if (chUpdate.ID == 1)
                        {
                            switch (eJCounterParameter.Param_04_A)
                            {
                                case "00":
                                case "01":
                                    value = Convert.ToDouble(dataMapping) / 100000d;
                                    valueDisplay = string.Format("{0:0.000}", value);
                                    break;

                                case "02":
                                case "03":
                                    value = Convert.ToDouble(dataMapping) / 100000d;
                                    valueDisplay = string.Format("{0:0.0000}", value);
                                    break;
                            }
                        }
                        else
                        {
                            switch (eJCounterParameter.Param_04_B)
                            {
                                case "00":
                                case "01":
                                    value = Convert.ToDouble(dataMapping) / 100000d;
                                    valueDisplay = string.Format("{0:0.000}", value);
                                    break;

                                case "02":
                                    value = Convert.ToDouble(dataMapping) / 100000d;
                                    valueDisplay = string.Format("{0:0.0000}", value);
                                    break;

                                case "03":
                                    value = Convert.ToDouble(dataMapping) / 100000d;
                                    valueDisplay = string.Format("{0:0.0000}", value);
                                    break;
                            }
                        }
                        #endregion
                    }

                    // When the Param_04 code matches no case, valueDisplay is still empty, so
                    // dataMapping becomes an empty string here instead of keeping the raw text.
                    dataMapping = valueDisplay;
                    return;
                }
            }
            catch (Exception Ex)
            {
                _logger.Error(@"DefineFormatValue " + Ex.Message);
            }
        }

        public static void CaculationValueCHArithmetic(CH arithmetic, IDictionary<string, object> expando = null)
        {
            // Computes an arithmetic channel's value from two source channels. It finds them,
            // takes their values from expando or from their own ValueCount, checks that their
            // units are compatible and their values numeric, and applies the operation named in
            // CaculationCH. When a Preset is set it also adds Gap, and the result is rounded by
            // unit and resolution. Each failed check writes "Error" to ValueCount and returns.
            try
            {
                CH ch1 = null, ch2 = null;
                decimal cosumption =  0;

                CHArithmetic chArithmetic = arithmetic as CHArithmetic;
                // A plain CH that is not a CHArithmetic is ignored, and its value stays as it was.
                if (chArithmetic == null)
                {
                    return;
                }

                // A null source list shows "No CH", while a list of any size other than two shows
                // "Error" further down.
                if (chArithmetic.ID_IFEJForCH_List == null)
                {
                    chArithmetic.ValueCount = "No CH";
                    return;
                }

                // GetListCHOfArithmetic also overwrites Unit and GaugeResolution on the two found
                // channels. The unit check and the rounding below read those fields.
                GetListCHOfArithmetic(out ch1, out ch2, chArithmetic.ID_IFEJForCH_List);

                string value1 = "";
                string value2 = "";

                if (chArithmetic.ID_IFEJForCH_List.Count == 2)
                {
                    bool checkHaveCaculation = false;
                    if (ch1 == null || ch2 == null)
                    {
                        chArithmetic.ValueCount = "Error";
                        return;
                    }

                    // expando is searched for keys of the form "CH" plus the four-digit ID, for
                    // example "CH1012". A value found there takes precedence; the channel's stored
                    // ValueCount fills in any value that is still empty.
                    if (expando != null)
                    {
                        foreach (var item in expando)
                        {
                            if (item.Key.Equals("CH" + ch1.ID_IFEJForCH))
                            {
                                value1 = item.Value.ToString();
                            }

                            if (item.Key.Equals("CH" + ch2.ID_IFEJForCH))
                            {
                                value2 = item.Value.ToString();
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(value1))
                    {
                        value1 = ch1.ValueCount;
                    }

                    if (string.IsNullOrEmpty(value2))
                    {
                        value2 = ch2.ValueCount;
                    }

                    string unit1 = string.Empty;
                    string unit2 = string.Empty;

                    // Units "00" and "99" both map to "00", and any other unit maps to an empty
                    // string. Calculation is allowed only when both channels fall in the same
                    // class. For example, "00" with "99" passes, "01" with "02" passes, and "00"
                    // with "01" gives "Error".
                    if ((ch1.Unit == "00") || (ch1.Unit == "99"))
                    {
                        unit1 = "00";
                    }

                    if ((ch2.Unit == "00") || (ch2.Unit == "99"))
                    {
                        unit2 = "00";
                    }

                    if (unit1.Equals(unit2))
                    {
                        checkHaveCaculation = true;
                    }

                    
                    if (checkHaveCaculation)
                    {
                        if (string.IsNullOrEmpty(value1) || string.IsNullOrEmpty(value2))
                        {
                            chArithmetic.ValueCount = "Error";
                            return;
                        }

                        // Dots are removed before the integer test, so "12.345" passes as 12345.
                        // "No CH", "Error", or digits that exceed the int range fail and produce
                        // "Error". The parsed number itself is discarded.
                        int autoCatch;
                        var IsNumberic1 = int.TryParse(value1.Replace(".", ""), out autoCatch);
                        var IsNumberic2 = int.TryParse(value2.Replace(".", ""), out autoCatch);

                        if (!(IsNumberic1 && IsNumberic2))
                        {
                            chArithmetic.ValueCount = "Error";
                            return;
                        }

                        // An operation name outside the seven handled here leaves the result at 0,
                        // which is still rounded and shown.
                        if (chArithmetic.CaculationCH.Equals("Add"))
                        {
                            cosumption = UtilityLogging.ConvertStringNegativeToDecimal(value1)
                                    + UtilityLogging.ConvertStringNegativeToDecimal(value2);
                        }
                        else if (chArithmetic.CaculationCH.Equals("Sub"))
                        {
                            cosumption = UtilityLogging.ConvertStringNegativeToDecimal(value1)
                                    - UtilityLogging.ConvertStringNegativeToDecimal(value2);
                        }
                        else if (chArithmetic.CaculationCH.Equals("Multiply"))
                        {
                            cosumption = UtilityLogging.ConvertStringNegativeToDecimal(value1)
                                    * UtilityLogging.ConvertStringNegativeToDecimal(value2);
                        }
                        else if (chArithmetic.CaculationCH.Equals("Divide"))
                        {
                            try
                            {
                                // A zero divisor shows "Error" instead of letting decimal division
                                // throw DivideByZeroException.
                                if (UtilityLogging.ConvertStringNegativeToDecimal(value2) != 0)
                                {
                                    cosumption = UtilityLogging.ConvertStringNegativeToDecimal(value1)
                                         / UtilityLogging.ConvertStringNegativeToDecimal(value2);
                                }
                                else
                                {
                                    chArithmetic.ValueCount = "Error";
                                    return;
                                }

                            }
                            catch (Exception)
                            {
                                chArithmetic.ValueCount = "Error";
                                // The rethrow reaches the outer catch, which logs it and throws a
                                // new Exception. The "Error" text set here stays on the channel.
                                throw;
                            }
                        }
                        else if (chArithmetic.CaculationCH.Equals("Max"))
                        {
                            if (UtilityLogging.ConvertStringNegativeToDecimal(value1) >= UtilityLogging.ConvertStringNegativeToDecimal(value2))
                            {
                                cosumption = UtilityLogging.ConvertStringNegativeToDecimal(value1);
                            }
                            else
                            {
                                cosumption = UtilityLogging.ConvertStringNegativeToDecimal(value2);
                            }
                        }
                        else if (chArithmetic.CaculationCH.Equals("Min"))
                        {
                            if (UtilityLogging.ConvertStringNegativeToDecimal(value1) >= UtilityLogging.ConvertStringNegativeToDecimal(value2))
                            {
                                cosumption = UtilityLogging.ConvertStringNegativeToDecimal(value2);
                            }
                            else
                            {
                                cosumption = UtilityLogging.ConvertStringNegativeToDecimal(value1);
                            }
                        }
                        else if (chArithmetic.CaculationCH.Equals("MaxMin"))
                        {
                            // MaxMin gives the absolute difference. For example, 2 and 5 give 3
                            // whichever channel holds the larger value.
                            if (UtilityLogging.ConvertStringNegativeToDecimal(value1) >= UtilityLogging.ConvertStringNegativeToDecimal(value2))
                            {
                                cosumption = UtilityLogging.ConvertStringNegativeToDecimal(value1) -
                                    UtilityLogging.ConvertStringNegativeToDecimal(value2);
                            }
                            else
                            {
                                cosumption = UtilityLogging.ConvertStringNegativeToDecimal(value2) -
                                    UtilityLogging.ConvertStringNegativeToDecimal(value1);
                            }
                        }
                       
                        // With a Preset set, the result is offset by Gap. For example, a result of
                        // 10 and a Gap of "-0.5" give 9.5 before rounding. When Gap is not a
                        // number, the Preset text itself becomes the value.
                        if (!string.IsNullOrEmpty(chArithmetic.Preset))
                        {
                            if (value1.Equals("No CH") || value2.Equals("No CH")
                                || value1.Contains("Error"))
                            {
                                chArithmetic.ValueCount = "Error";
                            }
                            else
                            {
                                try
                                {
                                    double resultProcess;

                                    if (double.TryParse(chArithmetic.Gap, out resultProcess))
                                    {
                                        double valueGap = Convert.ToDouble(cosumption) + Convert.ToDouble(chArithmetic.Gap);
                                        // Rounding receives both source channels, whose Unit and
                                        // GaugeResolution were set by GetListCHOfArithmetic.
                                        chArithmetic.ValueCount = StringDataConverter.RoundNumberByUnitAndResolution(valueGap.ToString(), ch1, ch2, false);
                                        return;
                                    }

                                    chArithmetic.ValueCount = chArithmetic.Preset;
                                }
                                catch (Exception ex)
                                {
                                    _logger.Error("GAP Error" + ex.Message);
                                }

                                return;
                            }
                        }

                        // Without a Preset, the raw result is rounded the same way, using the unit
                        // and resolution stored on ch1 and ch2.
                        chArithmetic.ValueCount = StringDataConverter.RoundNumberByUnitAndResolution(cosumption.ToString(), ch1, ch2, false);
                    }
                    else
                    {
                        chArithmetic.ValueCount = "Error";
                    }
                }
                else
                {
                    chArithmetic.ValueCount = "Error";
                }
            }
            catch (Exception Ex)
            {
                _logger.Error("CaculationValueCHArithmetic " + Ex.Message);
                // The new exception carries only the method name. The original message goes to the
                // log, and the original exception is not attached to the new one.
                throw new Exception("CaculationValueCHArithmetic");
            }
        }

        /// <summary>
        /// GetListCHOfArithmetic
        /// </summary>
        /// <param name="ch1"></param>
        /// <param name="ch2"></param>
        /// <param name="listID_CHA"></param>
        private static void GetListCHOfArithmetic(out CH ch1, out CH ch2, List<string> listID_CHA)
        {
            // Both outputs start as null, so a channel that is not found stays null for the
            // caller, which then shows "Error".
            ch1 = null;
            ch2 = null;

            try
            {
                // Every connected module, counter and channel is compared against each entry of
                // the ID list. An entry counts only if it is non-empty and exactly four characters
                // long. Its position picks the output: the first entry fills ch1, the second fills
                // ch2, and later entries are ignored.
                foreach (ModuleIF item in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    if (item.ListEJCounter != null)
                    {
                        foreach (var itemCount in item.ListEJCounter)
                        {
                            foreach (CH chItem in itemCount.ListCH)
                            {
                                for (int i = 1; i <= listID_CHA.Count; i++)
                                {
                                    if (!string.IsNullOrEmpty(listID_CHA[i - 1]) && listID_CHA[i - 1].Length == 4)
                                    {
                                        // The fourth character of the ID selects the resolution
                                        // source: "1" takes Param_04_A, "2" takes Param_04_B, and
                                        // any other character leaves GaugeResolution as it was.
                                        // Unit is always overwritten with Param_22.
                                        string pmttiFromArithmetic = listID_CHA[i - 1].Substring(3, 1);
                                        if (listID_CHA[i - 1].Trim().Equals(chItem.ID_IFEJForCH))
                                        {
                                            #region Set Unit and GaugeResolution

                                            if (i == 1)
                                            {
                                                // Lưu ch number 1
                                                ch1 = chItem;
                                                ch1.Unit = itemCount.parameterEJ.Param_22;

                                                if (pmttiFromArithmetic.Equals("1"))
                                                {
                                                    ch1.GaugeResolution = itemCount.parameterEJ.Param_04_A;
                                                }
                                                else if (pmttiFromArithmetic.Equals("2"))
                                                {
                                                    ch1.GaugeResolution = itemCount.parameterEJ.Param_04_B;
                                                }
                                            }
                                            else if (i == 2)
                                            {
                                                // Lưu ch number 2
                                                ch2 = chItem;
                                                ch2.Unit = itemCount.parameterEJ.Param_22;
                                                if (pmttiFromArithmetic.Equals("1"))
                                                {
                                                    ch2.GaugeResolution = itemCount.parameterEJ.Param_04_A;
                                                }
                                                else if (pmttiFromArithmetic.Equals("2"))
                                                {
                                                    ch2.GaugeResolution = itemCount.parameterEJ.Param_04_B;
                                                }
                                            }

                                            #endregion Set Unit and GaugeResolution

                                            // Đủ số lượng channel -> Không check nữa
                                            if (ch1 != null && ch2 != null)
                                            {
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                // A counter with a null ListCH throws inside the loop. The exception is logged,
                // and the outputs keep whatever channels were found before it.
                _logger.Error("CheckExistCHALoadSetting " + EX.Message);
            }
        }

        /// <summary>
        /// GetCHFromParamEJcounter
        /// </summary>
        /// <param name="Ouput"></param>
        private static void GetCHFromParamEJcounter(ref CH Ouput)
        {
            try
            {
                string ttiNoPm = Ouput.ID_IFEJForCH.Substring(Ouput.ID_IFEJForCH.Length - 1, 1);
                
                foreach (ModuleIF item in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    foreach (EJCounter ejCounter in item.ListEJCounter)
                    {
                        foreach (CH chItem in ejCounter.ListCH)
                        {
                            if (Ouput.ID_IFEJForCH.Trim().Equals(chItem.ID_IFEJForCH))
                            {
                                if (Convert.ToInt32(ttiNoPm) == 1)
                                {
                                    Ouput = chItem;
                                    Ouput.Unit = ejCounter.parameterEJ.Param_22;
                                    Ouput.GaugeResolution = ejCounter.parameterEJ.Param_04_A;
                                }
                                else if (Convert.ToInt32(ttiNoPm) == 2)
                                {
                                    Ouput = chItem;
                                    Ouput.Unit = ejCounter.parameterEJ.Param_22;
                                    Ouput.GaugeResolution = ejCounter.parameterEJ.Param_04_B;
                                }

                                // Đủ số lượng IF -> Không check nữa
                                if (Ouput != null)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                _logger.Error("CheckExistCHALoadSetting " + EX.Message);
            }
        }

        /// <summary>
        /// GetListCHOrArithmetic
        /// </summary>
        /// <param name="CHOuput"></param>
        /// <param name="ID_Arthmetic"></param>
        private static void GetListCHOrArithmetic(ref CH CHOuput, string ID_Arthmetic)
        {
            try
            {
                CH ch1 = null, ch2 = null;

                CHArithmetic item = MainScreenViewModel.listChAndCHArithmetics.Single(m => m.ID_IFEJForCH.Equals(ID_Arthmetic)) as CHArithmetic;
                if (item != null)
                {
                    GetListCHOfArithmetic(out ch1, out ch2, item.ID_IFEJForCH_List);
                    if (ch1 != null && ch2 != null && ch1.Unit.Equals(ch2.Unit))
                    {
                        CHOuput = item;
                        CHOuput.Unit = ch1.Unit;
                        #region Lấy GaugeResolution có giá trị lớn hơn
                        CHOuput.GaugeResolution = (Convert.ToInt32(ch1.GaugeResolution) > Convert.ToInt32(ch2.GaugeResolution)) ? ch1.GaugeResolution : ch2.GaugeResolution;
                        #endregion
                    }
                }
            }
            catch (Exception EX)
            {
                _logger.Error("CheckExistCHALoadSetting " + EX.Message);
            }
        }

        /// <summary>
        /// Store the meter range and interval on the channel
        /// </summary>
        /// <param name="cH"></param>
        /// <param name="meter"></param>
        public static void SettingColorMeter(CH cH, Meter meter)
        {
            try
            {
                // Copies the gauge's Minimum and Maximum and the meter's Interval onto the
                // channel. Nothing happens if either argument is null.
                if ((cH != null) && (meter != null))
                {
                    cH.MeterMinimum = meter.c1RadialGauge.Minimum;
                    cH.MeterMaximum = meter.c1RadialGauge.Maximum;
                    cH.MeterInterval = meter.Interval;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("SettingColorMeter " + ex);
            }
        }

        /// <summary>
        /// GetChNameFromXmlFileSetting
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <returns></returns>
        private static void GetChNameFromXmlFileSetting(ModuleIF moduleIF)
        {
            try
            {
                if (ThreadCheckUSB.GetlistModuleIFSetting() != null && ThreadCheckUSB.GetlistModuleIFSetting().Count > 0)
                {
                    // Only the first setting module with the same serial number is used, because
                    // of the break below. Counters pair by EJCounterID and channels by ID, and
                    // each command channel takes its setting channel's name. Unlike CommpartCH,
                    // this visits every channel, so all names are copied even after a comparison
                    // stopped early.
                    foreach (ModuleIF item in ThreadCheckUSB.GetlistModuleIFSetting())
                    {
                        if (moduleIF.ISerialNo.Equals(item.ISerialNo))
                        {
                            foreach (EJCounter eJCountermoduleIF in moduleIF.ListEJCounter)
                            {
                                foreach (EJCounter eJCounterIFSetting in item.ListEJCounter)
                                {
                                    if (eJCountermoduleIF.EJCounterID.Equals(eJCounterIFSetting.EJCounterID))
                                    {
                                        foreach (CH chCommand in eJCountermoduleIF.ListCH)
                                        {
                                            foreach (CH chConfig in eJCounterIFSetting.ListCH)
                                            {
                                                if (chCommand.ID == chConfig.ID)
                                                {
                                                    chCommand.Name = chConfig.Name;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        public static ModuleIF GetIFConnectingById(string iFId)
        {
            try
            {
                // Returns the first connected module with this module ID, compared with ordinal
                // string equality. It returns null when none matches or when the lookup throws.
                foreach (ModuleIF module in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    if (module.IFModuleID == iFId)
                    {
                        return module;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("GetIFConnectingById " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// GetEjcounterById
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <param name="ejcounterId"></param>
        /// <returns></returns>
        public static EJCounter GetEjcounterById(ModuleIF moduleIF, string ejcounterId)
        {
            try
            {
                if (moduleIF == null)
                {
                    return null;
                }

                if (moduleIF.ListEJCounter != null)
                {
                    // Returns the first counter whose ID equals ejcounterId by ordinal comparison.
                    // A module with no counter list, or no match, gives null.
                    foreach (EJCounter item in moduleIF.ListEJCounter)
                    {
                        if (item.EJCounterID == ejcounterId)
                        {
                            return item;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("GetIFConnectingById " + ex.Message);
            }

            return null;
        }

        public static Dictionary<string, string> GetValueCount()
        {
            // The dictionary is keyed by ID_IFEJForCH. A duplicate or null ID makes Add throw; the
            // exception is logged, and the entries added before it are still returned.
            Dictionary<string, string> valueCount = new Dictionary<string, string>();
            try
            {
                foreach (ModuleIF item in ThreadCheckUSB.GetlistModuleIFConnect())
                {
                    if (item.ListEJCounter != null)
                    {
                        foreach (EJCounter EJitem in item.ListEJCounter)
                        {
                            if (EJitem != null && EJitem.ListCH != null)
                            {
                                foreach (CH chItem in EJitem.ListCH)
                                {
                                    if (chItem != null)
                                    {
                                        valueCount.Add(chItem.ID_IFEJForCH, chItem.ValueCount);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            return valueCount;
        }

        public static void UpdateIDForListComponet(string ID_IFEJForCH_Old, string ID_IFEJForCH_New)
        {
            try
            {
                if (!string.IsNullOrEmpty(ID_IFEJForCH_Old) && !string.IsNullOrEmpty(ID_IFEJForCH_New))
                {
                    if (MainScreen.ListComponentInfo != null)
                    {
                        // Within each component info, only the first sub-window component with the
                        // old ID is changed, because the break leaves only the inner loop. The
                        // remaining component infos are still searched.
                        foreach (var item in MainScreen.ListComponentInfo)
                        {
                            if (item.SubWindowComponentsList != null)
                            {
                                foreach (var item1 in item.SubWindowComponentsList)
                                {
                                    if (ID_IFEJForCH_Old.Equals(item1.IF_ID))
                                    {
                                        item1.IF_ID = ID_IFEJForCH_New;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("UpdateIDForListComponet " + ex.Message);
            }
        }

        /// <summary>
        /// SetNameBlock
        /// </summary>
        /// <param name="ListOuputCH"></param>
        public static void SetNameBlock(ObservableCollection<CH> ListOuputCH, string NameBlock)
        {
            try
            {
                if (ListOuputCH == null)
                {
                    return;
                }

                if (NameBlock != null)
                {
                    // Only the exact texts "Block 1" to "Block 4" do anything; any other name, or
                    // a null name, leaves all blocks as they were. Each case rebuilds one block
                    // from scratch: its channel list gets every channel, and its name text gets
                    // the IDs of the channels that have one.
                    switch (NameBlock)
                    {
                        case "Block 1":
                            MainScreenViewModel.LoggingCSV.NameBlock1.Clear();
                            MainScreenViewModel.LoggingCSV.Block1List.Clear();
                            foreach (CH ch in ListOuputCH)
                            {
                                MainScreenViewModel.LoggingCSV.Block1List.Add(ch);
                                if (!string.IsNullOrEmpty(ch.ID_IFEJForCH))
                                {
                                    MainScreenViewModel.LoggingCSV.NameBlock1.Append(ch.ID_IFEJForCH);
                                }
                            }

                            // A comma goes in after every four characters of the original text.
                            // plus counts the commas already inserted, so each index still lands
                            // on an ID boundary. For example, "1011", "1012" and "1021" give
                            // "101110121021", and inserts at 4 and then 9 produce
                            // "1011,1012,1021". The spacing assumes each appended ID has four
                            // characters.
                            int plus1 = 0;
                            for (int i = 0, tempLenght = MainScreenViewModel.LoggingCSV.NameBlock1.Length; i < tempLenght; i++)
                            {
                                // A single four-character ID needs no comma, so the loop stops at
                                // once.
                                if(MainScreenViewModel.LoggingCSV.NameBlock1.Length == 4)
                                {
                                    break;
                                }

                                if (i != 0 && i % 4 == 0)
                                {
                                    MainScreenViewModel.LoggingCSV.NameBlock1.Insert(i + plus1, ",");
                                    plus1 = plus1 + 1;
                                }
                            }
                            break;

                        case "Block 2":
                            MainScreenViewModel.LoggingCSV.NameBlock2.Clear();
                            MainScreenViewModel.LoggingCSV.Block2List.Clear();
                            foreach (CH ch in ListOuputCH)
                            {
                                MainScreenViewModel.LoggingCSV.Block2List.Add(ch);
                                if (!string.IsNullOrEmpty(ch.ID_IFEJForCH))
                                {
                                    MainScreenViewModel.LoggingCSV.NameBlock2.Append(ch.ID_IFEJForCH);
                                }
                            }

                            // Same comma spacing as Block 1, applied to the second block's name
                            // text.
                            int plus2 = 0;
                            for (int i = 0, tempLenght = MainScreenViewModel.LoggingCSV.NameBlock2.Length; i < tempLenght; i++)
                            {
                                if (MainScreenViewModel.LoggingCSV.NameBlock2.Length == 4)
                                {
                                    break;
                                }

                                if (i != 0 && i % 4 == 0)
                                {
                                    MainScreenViewModel.LoggingCSV.NameBlock2.Insert(i + plus2, ",");
                                    plus2 = plus2 + 1;
                                }
                            }
                            break;

                        case "Block 3":
                            MainScreenViewModel.LoggingCSV.NameBlock3.Clear();
                            MainScreenViewModel.LoggingCSV.Block3List.Clear();
                            foreach (CH ch in ListOuputCH)
                            {
                                MainScreenViewModel.LoggingCSV.Block3List.Add(ch);
                                if (!string.IsNullOrEmpty(ch.ID_IFEJForCH))
                                {
                                    MainScreenViewModel.LoggingCSV.NameBlock3.Append(ch.ID_IFEJForCH);
                                }
                            }

                            // Same comma spacing as Block 1, applied to the third block's name
                            // text.
                            int plus3 = 0;
                            for (int i = 0, tempLenght = MainScreenViewModel.LoggingCSV.NameBlock3.Length; i < tempLenght; i++)
                            {
                                if (MainScreenViewModel.LoggingCSV.NameBlock3.Length == 4)
                                {
                                    break;
                                }

                                if (i != 0 && i % 4 == 0)
                                {
                                    MainScreenViewModel.LoggingCSV.NameBlock3.Insert(i + plus3, ",");
                                    plus3 = plus3 + 1;
                                }
                            }
                            break;

                        case "Block 4":
                            MainScreenViewModel.LoggingCSV.NameBlock4.Clear();
                            MainScreenViewModel.LoggingCSV.Block4List.Clear();
                            foreach (CH ch in ListOuputCH)
                            {
                                MainScreenViewModel.LoggingCSV.Block4List.Add(ch);
                                if (!string.IsNullOrEmpty(ch.ID_IFEJForCH))
                                {
                                    MainScreenViewModel.LoggingCSV.NameBlock4.Append(ch.ID_IFEJForCH);
                                }
                            }

                            // Same comma spacing as Block 1, applied to the fourth block's name
                            // text.
                            int plus4 = 0;
                            for (int i = 0, tempLenght = MainScreenViewModel.LoggingCSV.NameBlock4.Length; i < tempLenght; i++)
                            {
                                if (MainScreenViewModel.LoggingCSV.NameBlock4.Length == 4)
                                {
                                    break;
                                }

                                if (i != 0 && i % 4 == 0)
                                {
                                    MainScreenViewModel.LoggingCSV.NameBlock4.Insert(i + plus4, ",");
                                    plus4 = plus4 + 1;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception Ex)
            {
                _logger.Error("SetNameBlock " + Ex.Message);
            }
        }

        /// <summary>
        /// Checklang
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static bool Checklang(string lang)
        {
            // A null lang throws NullReferenceException, which is not caught. Texts shorter than
            // two characters are rejected before the table scan, and a match must be exact and
            // case-sensitive.
            if (lang.Length < 2) { return false; }
            foreach (var item in Constant.LANG_TABLE)
            {
                if (lang.Equals(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// CheckOnlylang
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static string CheckOnlylang(string lang)
        {
            // Chinese names map to "zh-CN" or "zh-TW". Other names map to the first LANG_TABLE
            // entry that shares their two-letter prefix, and null means no match. A null lang
            // throws before any check.
            if (lang.Length < 2)
            {
                return null;
            }
            else if (lang.Substring(0, 2).Equals("zh"))
            {
                // The prefix test is case-sensitive, so "ZH-cn" skips this branch and goes to the
                // table scan instead.
                switch (lang)
                {
                    case "zh-CN":
                    case "zh-SG":
                    case "zh-CHS":
                    case "zh-Hans-MO":
                    case "zh-Hans-HK":
                        return "zh-CN";

                    case "zh-TW":
                    case "zh-MO":
                    case "zh-HK":
                    case "zh-CHT":
                        return "zh-TW";

                    default:
                        // Other Chinese names fall back on their script tag: "zh-Hans-CN" maps to
                        // "zh-CN" and "zh-Hant-TW" maps to "zh-TW". Plain "zh" returns null
                        // without reaching the table.
                        if(lang.Contains("zh-Hans"))
                        {
                            return "zh-CN";
                        }
                        else if (lang.Contains("zh-Hant"))
                        {
                            return "zh-TW";
                        }

                        return null;
                }
            }

            foreach (var item in Constant.LANG_TABLE)
            {
                // Only the first two characters are compared, so "fr-CA" returns the first table
                // entry that begins with "fr". Table entries need at least two characters, or
                // Substring throws.
                if (lang.Substring(0, 2).Equals(item.Substring(0, 2)))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// CheckTable
        /// </summary>
        /// <param name="name"></param>
        /// <param name="table"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool CheckTable(string name, string[] table, bool type)
        {
            // When type is true, name must match an entry exactly and case-sensitively. When type
            // is false, it is enough that name contains an entry, so "app.log" matches "log" and
            // an empty entry matches any name. An empty table returns false; a null table throws,
            // and so does a null name once the table has an entry.
            foreach (string item in table)
            {
                if (type)
                {
                    if (name.Equals(item))
                    {
                        return true;
                    }
                }
                else if (name.Contains(item))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
