/*
 * Turns comma-separated device responses into state on a module, its counters and their channels,
 * all through one lazily created shared instance. Each public mapping method splits the response,
 * reads IDs or a value from fixed field positions, and writes the value to a module property, a
 * counter parameter or a channel property; most of them log their own errors and do not rethrow.
 * Channel lookup goes through GetCHUpdate, which also rebuilds the channel's combined ID.
 * CreateEJCounter builds counters from a counter-ID string on first use. On later calls it renames
 * existing counters, matching channels and subwindow components through a shared old-to-new ID
 * map.
 */
using SyveDex.Entities;
using SyveDex.Logging;
using SyveDex.Logging.Utilities;
using SyveDex.Settings;
using SyveDex.Utilities;
using SyveDex.View.SubWindows;
using SyveDex.ViewModel;
using log4net;
using log4net.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using static SyveDex.Utilities.Utility;

namespace SyveDex.Models
{
    /// <summary>
    /// Mapping Response Models
    /// </summary>
    public class MappingResponseModel
    {
        #region mapping param

        /// <summary>
        /// List private member
        /// </summary>
        private string[] arrayCounterIDOld;
        /// <summary>
        /// Shared by every module, since there is one instance. CreateEJCounter clears and refills
        /// it on each rename pass, and UpdateIDEjcounter and UpdateListComponentSubwindow read it
        /// afterwards, so it only holds the pairs of the module renamed most recently.
        /// </summary>
        private Dictionary<string, string> oldToNewCounterID = new Dictionary<string, string>();

        #region Singleton

        private static readonly ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static MappingResponseModel instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Private instances
        /// </summary>
        private MappingResponseModel()
        {
        }

        /// <summary>
        /// Public Instance
        /// </summary>
        public static MappingResponseModel Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // accesses still get a single instance; every later access also takes the lock.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new MappingResponseModel();
                    }
                    return instance;
                }
            }
        }

        #endregion Singleton

        /// <summary>
        /// Create EJCounter
        /// </summary>
        /// <param name="moduleIF"></param>
        public void CreateEJCounter(ModuleIF moduleIF)
        {
            try
            {
                // A module with no counters or no counter-ID string is left untouched, including
                // its existing counter list.
                if (moduleIF == null || moduleIF.NumberEjCounter == 0 || string.IsNullOrEmpty(moduleIF.CounterID))
                {
                    return;
                }

                // Drops every 'F', then appends a comma after each two-character run and splits.
                // For example, "0102FF" becomes "0102", then "01,02,", so with a ',' separator the
                // array holds "01", "02" and a trailing empty entry. An odd leftover character
                // stays as its own last entry.
                string[] arrayCounterID = Regex.Replace(moduleIF.CounterID.Replace("F", ""), @".{2}", "$0,").Split(Define.COMMA);
                if (moduleIF.ListEJCounter != null && moduleIF.ListEJCounter.Count > 0)
                {
                    // The old IDs are this module's own counters, as every module shares this
                    // instance.
                    arrayCounterIDOld = moduleIF.ListEJCounter.Select(ej => ej.EJCounterID).ToArray();
                    if (arrayCounterIDOld != null)
                    {
                        // Pairs old and new IDs by position. Add throws on a duplicate old ID, and
                        // that exception is rethrown to the caller.
                        oldToNewCounterID.Clear();
                        for (int i = 0; i < arrayCounterIDOld.Length; i++)
                        {
                            // The while body breaks after one pass, so it works as a bounds check:
                            // old IDs at positions past the end of the new array get no entry in
                            // the map.
                            int j = i;
                            while (j < arrayCounterID.Length)
                            {
                                oldToNewCounterID.Add(arrayCounterIDOld[i], arrayCounterID[j]);
                                break;
                            }
                        }
                    }
                    // Must run after the map is filled and before arrayCounterIDOld is
                    // overwritten, because UpdateIDEjcounter looks up each counter by its position
                    // in the old-ID array.
                    UpdateIDEjcounter(moduleIF, arrayCounterID);
                    arrayCounterIDOld = new string[arrayCounterID.Length];
                    // From here on the field holds the new IDs; the next call replaces them before
                    // use.
                    arrayCounterIDOld = (string[])arrayCounterID.Clone();
                }
                else
                {
                    // First-time path: it builds NumberEjCounter counters and gives counter i the
                    // ID at position i, so a count of 2 with "0102" gives counters "01" and "02".
                    // A count above the number of entries throws IndexOutOfRangeException, which
                    // is logged and rethrown below.
                    arrayCounterIDOld = (string[])arrayCounterID.Clone();
                    moduleIF.ListEJCounter = new List<EJCounter>();
                    for (int i = 0; i < moduleIF.NumberEjCounter; i++)
                    {
                        EJCounter ejCounter = new EJCounter();
                        ejCounter.EJCounterID = arrayCounterID[i];
                        moduleIF.ListEJCounter.Add(ejCounter);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows after logging a fixed message; MappingResponseInitial, the caller shown
                // here, catches it and logs it again.
                _logger.Error("ERROR  CREATE EJCOUNTER");
                throw;
            }
        }

        /// <summary>
        /// Update ID ejcounter
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <param name="arrayCounterID"></param>
        private void UpdateIDEjcounter(ModuleIF moduleIF, string[] arrayCounterID)
        {
            try
            {
                // Same guard as CreateEJCounter minus the null check, so the module must be
                // non-null; a null reference here would be caught and logged below.
                if (moduleIF.NumberEjCounter == 0 || string.IsNullOrEmpty(moduleIF.CounterID))
                {
                    return;
                }
                if (moduleIF.ListEJCounter != null && moduleIF.ListEJCounter.Count > 0)
                {
                    // Walks the counters by index in step with arrayCounterIDOld, which was built
                    // from this same list, so both have the same length. Each counter takes the
                    // new ID mapped from its old ID, and a counter whose old ID has no map entry
                    // keeps its ID.
                    for (int i = 0; i < moduleIF.ListEJCounter.Count; i++)
                    {
                        foreach (var item in oldToNewCounterID)
                        {
                            // arrayCounterIDOld holds the ID of each counter of this module.
                            if (arrayCounterIDOld[i].Equals(item.Key))
                            {
                                moduleIF.ListEJCounter[i].EJCounterID = item.Value;
                                break;
                            }
                        }
                    }
                    // Channels and subwindows are renamed once, after all counters, so an ID
                    // renamed to another old ID is not renamed again.
                    foreach (CH ch in MainScreenViewModel.listChAndCHArithmetics)
                    {
                        // Compares the exact runtime type name, so objects of types derived from
                        // CH in the list are skipped.
                        if (ch.GetType().Name.Equals(nameof(CH)))
                        {
                            foreach (var item in oldToNewCounterID)
                            {
                                // A four-character ID is the module ID, then the two-character
                                // counter ID, then the one-digit channel, e.g. "1012"; only
                                // channels of this module are renamed, and only characters 1 and 2.
                                if (ch.ID_IFEJForCH.Length == 4 && ch.ID_IFEJForCH.Substring(0, 1) == moduleIF.IFModuleID && ch.ID_IFEJForCH.Substring(1, 2).Equals(item.Key))
                                {
                                    // Swaps only characters 1 and 2. For example, "1012" with the
                                    // pair "01" to "05" becomes "1052", keeping module "1" and
                                    // channel "2". The break stops at the first matching pair.
                                    ch.ID_IFEJForCH = ch.ID_IFEJForCH.Substring(0, 1) + item.Value + ch.ID_IFEJForCH.Substring(3);
                                    break;
                                }
                            }
                        }
                    }
                    // Subwindow components get the same rename, from the same map.
                    UpdateListComponentSubwindow(moduleIF);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so CreateEJCounter still replaces
                // arrayCounterIDOld even if renaming stopped partway.
                _logger.Error("UpdateIDEjcounter " + ex.Message);
            }
        }

        /// <summary>
        /// Phương thức Update DIspla COmponent
        /// </summary>
        private void UpdateListComponentSubwindow(ModuleIF moduleIF)
        {

            // There is no try here, so an exception such as one from a null IF_ID reaches the
            // catch in UpdateIDEjcounter; null component lists are skipped.
            if (MainScreen.ListComponentInfo == null)
            {
                return;
            }
            foreach (ComponentDisplayInfo componentDisplayInfo in MainScreen.ListComponentInfo)
            {
                if (componentDisplayInfo.SubWindowComponentsList != null)
                {
                    foreach (DisplayComponentInfo displayComponent in componentDisplayInfo.SubWindowComponentsList)
                    {

                        foreach (var item in oldToNewCounterID)
                        {
                            // Same rule as for channels: in a four-character IF_ID whose first
                            // character is this module's ID and whose characters 1 and 2 equal an
                            // old counter ID, those two characters are replaced by the new ID.
                            if (displayComponent.IF_ID.Length == 4 && displayComponent.IF_ID.Substring(0, 1) == moduleIF.IFModuleID && displayComponent.IF_ID.Substring(1, 2).Equals(item.Key))
                            {
                                displayComponent.IF_ID = displayComponent.IF_ID.Substring(0, 1) + item.Value + displayComponent.IF_ID.Substring(3);
                                break;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Phương thức mapping Response Initial
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <param name="commandKey"></param>
        /// <param name="response"></param>
        public void MappingResponseInitial(ModuleIF moduleIF, Utility.CommandKey commandKey, string response)
        {
            try
            {
                if ((moduleIF == null) || (string.IsNullOrEmpty(response)) || (response.Length == 0))
                {
                    return;
                }

                // Each case reads its value from the field at Define.Index_3; a response with too
                // few fields throws IndexOutOfRangeException, which is caught and logged below.
                string[] data = response.Split(Define.COMMA);
                switch (commandKey)
                {
                    case Utility.CommandKey.FSE:
                        // Copies the module's own serial number; the response data is not read for
                        // this command.
                        moduleIF.IFModuleSerialNo = moduleIF.ISerialNo;
                        break;
                    case Utility.CommandKey.FIV:
                        moduleIF.IFModuleF_Wver = data[Define.Index_3];
                        break;
                    case Utility.CommandKey.FNM:
                        // Int32.Parse throws FormatException on non-numeric text, which is logged
                        // and leaves the count unchanged. This command must be handled before FCI,
                        // because CreateEJCounter does nothing while the count is 0.
                        moduleIF.NumberEjCounter = Int32.Parse(data[Define.Index_3]);
                        break;
                    case Utility.CommandKey.FCI:
                        moduleIF.CounterID = data[Define.Index_3];
                        if (!String.IsNullOrEmpty(moduleIF.CounterID))
                        {
                            // Exceptions rethrown by CreateEJCounter end up in this method's catch
                            // and are only logged.
                            this.CreateEJCounter(moduleIF);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("MappingResponseInitial " + ex.Message);
            }
        }

        /// <summary>
        /// Phương thức mapping Tolerance ( structure GPR, GS1,GS2,GS3,GSNum)
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <param name="commandKey"></param>
        /// <param name="response"></param>
        public void MappingResponseTolerance(ModuleIF moduleIF, Utility.CommandKey commandKey, string response)
        {
            try
            {
                string dataRecevice = string.Empty;
                EJCounterParameter eJCounterParameter = null;

                // GetCHUpdate splits the response and finds the channel from the counter and
                // channel IDs in it. It hands back the raw value and the counter's parameters.
                CH ch = GetCHUpdate(moduleIF, response, out dataRecevice, out eJCounterParameter);

                if (ch == null || eJCounterParameter == null)
                {
                    return;
                }

                // The value is passed by ref, so the formatted text, not the raw field, is what
                // gets stored below; command keys other than the five listed are formatted but not
                // stored.
                Utility.FomartS1S4(ch, ref dataRecevice, eJCounterParameter);
                switch (commandKey)
                {
                    case Utility.CommandKey.GPR:
                        ch.Preset = dataRecevice;
                        break;

                    case Utility.CommandKey.GS1:
                        ch.S1 = dataRecevice;
                        break;

                    case Utility.CommandKey.GS2:
                        ch.S2 = dataRecevice;
                        break;

                    case Utility.CommandKey.GS3:
                        ch.S3 = dataRecevice;
                        break;

                    case Utility.CommandKey.GS4:
                        ch.S4 = dataRecevice;
                        break;
                }


 
            }
            catch (Exception ex)
            {
                _logger.Error("MappingResponseTolerance " + ex.Message);
            }
        }


        /// <summary>
        /// Phương thức mapping Response FCT
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <param name="response"></param>
        public void MappingResponseGCT(ModuleIF moduleIF, string response)
        {
            try
            {
                if (moduleIF == null || string.IsNullOrEmpty(response))
                {
                    return;
                }
                string dataRecevice = string.Empty;
                EJCounterParameter eJCounterParameter = null;

                // Runs before the check below, so the channel's serial number and combined ID are
                // rebuilt even for a skipped response.
                CH ch = GetCHUpdate(moduleIF, response, out dataRecevice, out eJCounterParameter);
                // A response holding this text anywhere is dropped without updating the displayed
                // count.
                if (response.Contains("2147483647"))
                {
                    return;
                }

                Utility.DefineDisplayValueCountOfCH(ch, dataRecevice, eJCounterParameter);

            }
            catch (Exception ex)
            {
                _logger.Error("MappingResponseGCT " + ex.Message);
            }
        }


        /// <summary>
        /// Phương thức mapping response structure GST
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <param name="response"></param>
        public void MappingResponseGST(ModuleIF moduleIF, string response)
        {
            try
            {
                if (!string.IsNullOrEmpty(response))
                {
                    string[] responseFromDevice = response.Split(Define.COMMA);
                    // A five-field response whose field Define.Three starts with "02" takes the
                    // disconnect path: every channel of the module shows "----", the module is
                    // disconnected and the "DeviceSetup" message is shown. A field shorter than
                    // two characters throws here, and the exception is logged below.
                    if (responseFromDevice.Length == 5 && responseFromDevice[Define.Three].Substring(Define.Zero, Define.Two).Equals("02"))
                    {
                        if (moduleIF != null && moduleIF.ListEJCounter != null)
                        {
                            foreach (EJCounter ej in moduleIF.ListEJCounter)
                            {
                                if (ej.ListCH != null)
                                {
                                    foreach (var channel in ej.ListCH)
                                    {
                                        channel.ValueCount = "----";
                                    }
                                }
                            }
                        }
                        Utility.DisConnectModuleIF(moduleIF);
                        MessageBoxView.DisplayMessageBoxOfKey("DeviceSetup", "", false);
                        return;
                    }
                }
                string dataRecevice = string.Empty;
                EJCounterParameter eJCounterParameter = null;
                CH ch = GetCHUpdate(moduleIF, response, out dataRecevice, out eJCounterParameter);
                if (ch == null)
                {
                    return;
                }
                // Only an eight-character value is used: characters 2 and 3 become Peakmode and
                // characters 5 and 6 become HOLD, while characters 0, 1, 4 and 7 are ignored. Any
                // other length leaves both unchanged.
                if (!string.IsNullOrEmpty(dataRecevice) && (dataRecevice.Length == 8))
                {
                    string peakmode = dataRecevice.Substring(2, 2);
                    string hold = dataRecevice.Substring(5, 2);
                    ch.Peakmode = peakmode;
                    ch.HOLD = hold;
                }

            }
            catch (Exception ex)
            {
                _logger.Error("MappingResponseStruceGST " + ex.Message);
            }
        }

        /// <summary>
        /// Phương thức Mapping Response EJ PARAM
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <param name="response"></param>
        public void MappingResponseEjParam(ModuleIF moduleIF, string response)
        {
            try
            {

                if (moduleIF == null || string.IsNullOrEmpty(response))
                {
                    return;
                }

                string[] data = response.Split(Define.COMMA);
                // Needs at least six fields, where GetCHUpdate needs five.
                if (data.Length == Define.ZERO || data.Length < 6)
                {
                    return;
                }
                // In the field at Define.Index_1, characters 1 and 2 are the counter ID and
                // character 3 is the channel digit; character 0 is not read. For "1012" that gives
                // counter "01" and channel "2". A field shorter than four characters throws, and
                // the exception is logged.
                string ejCounterID = data[Define.Index_1].Substring(1, 2);
                string chID = data[Define.Index_1].Substring(3, 1);
                string PMData_2 = data[Define.Index_4];
                // Enum.Parse accepts a member name or a numeric string and throws
                // ArgumentException on any other text. A number that names no member gives a value
                // that matches no case in MappingCounterParameter.
                PMNum_2 pmNum_2Convert = (PMNum_2)Enum.Parse(typeof(PMNum_2), data[Define.Index_3]);

                EJCounter eJCounter = null;
                if (moduleIF.ListEJCounter != null && moduleIF.ListEJCounter.Count > 0)
                {
                    // SingleOrDefault throws if two counters share the ID; that exception is
                    // logged.
                    eJCounter = moduleIF.ListEJCounter.SingleOrDefault(m => m.EJCounterID.Equals(ejCounterID));
                }

                if (eJCounter != null)
                {
                    // The counter's parameter record gets the module's serial number, name and
                    // module ID on every parameter response, even when no channel matches below.
                    eJCounter.parameterEJ.iSerialNumber = moduleIF.ISerialNo;
                    eJCounter.parameterEJ.Name = moduleIF.Name;
                    eJCounter.parameterEJ.IF_UnitId = moduleIF.IFModuleID;
                    if (eJCounter.ListCH != null)
                    {
                        foreach (CH ch in eJCounter.ListCH)
                        {
                            // Convert.ToInt32 throws FormatException on a non-digit character,
                            // which is logged; when no channel has the ID, nothing is stored.
                            if (ch.ID == Convert.ToInt32(chID))
                            {
                                MappingCounterParameter(eJCounter, ch.ID, pmNum_2Convert, PMData_2);
                                break;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error("MappingResponseStruceGPM " + ex.Message);
            }
        }

        /// <summary>
        /// Phương thức Get CH Update
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <param name="response"></param>
        /// <param name="dataRecevice"></param>
        /// <param name="eJCounterParameter"></param>
        /// <returns></returns>
        public CH GetCHUpdate(ModuleIF moduleIF, string response, out string dataRecevice, out EJCounterParameter eJCounterParameter)
        {
            // Outputs are reset first, so an early return before they are filled leaves an empty
            // value and a null parameter. The value is filled before the ID checks and the
            // parameter before the channel lookup, so a null return may still carry both.
            dataRecevice = string.Empty;
            eJCounterParameter = null;
            try
            {
                if (moduleIF == null || string.IsNullOrEmpty(response))
                {
                    return null;
                }

                string[] data = response.Split(Define.COMMA);
                // Needs five fields at least. The counter ID is characters 1 and 2 and the channel
                // digit is character 3 of the field at Define.Index_1, and the raw value is the
                // field at Define.Index_3.
                if (data.Length == Define.ZERO || data.Length < 5)
                {
                    return null;
                }

                string ejcounterID = data[Define.Index_1].Substring(1, 2);
                string chID = data[Define.Index_1].Substring(3, 1);
                dataRecevice = data[Define.Index_3];

                if (string.IsNullOrEmpty(ejcounterID) || string.IsNullOrEmpty(chID) || string.IsNullOrEmpty(dataRecevice))
                {
                    return null;
                }

                EJCounter eJCounter = null;
                if (moduleIF.ListEJCounter != null)
                {
                    eJCounter = moduleIF.ListEJCounter.SingleOrDefault(m => m.EJCounterID.Equals(ejcounterID));
                    eJCounterParameter = eJCounter?.parameterEJ;
                }
                if (eJCounter == null)
                {
                    return null;
                }
                if (eJCounter.ListCH == null)
                {
                    return null;
                }
                // SingleOrDefault throws on duplicate IDs; that exception, like one from a
                // non-digit channel character, is caught below and gives null.
                CH ch = eJCounter.ListCH.SingleOrDefault(m => m.ID.Equals(Convert.ToInt32(chID)));
                if (ch == null)
                {

                    return null;
                }

                ch.iSerialNumber = moduleIF.ISerialNo;
                ch.EJ_CounterId = ejcounterID;

                // Rebuilds the combined ID from module ID, counter ID and channel ID, so "1" +
                // "01" + "2" gives "1012", the four-character form that UpdateIDEjcounter renames.
                // A longer module or channel ID gives a longer string, which the rename skips.
                ch.ID_IFEJForCH = moduleIF.IFModuleID + ch.EJ_CounterId + ch.ID.ToString();

                return ch;
            }
            catch (Exception ex)
            {
                _logger.Error("GetCHUpdate " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Phương thức Mapping ECounter Param
        /// </summary>
        /// <param name="eJCounter"></param>
        /// <param name="chID"></param>
        /// <param name="pmNum_2Convert"></param>
        /// <param name="PMData_2"></param>
        public void MappingCounterParameter(EJCounter eJCounter, int chID, PMNum_2 pmNum_2Convert, string PMData_2)
        {
            try
            {
                if (eJCounter == null) { return; }

                // Values not listed in this switch store nothing.
                switch (pmNum_2Convert)
                {
                    case PMNum_2.PMNum_01:
                        eJCounter.parameterEJ.Param_01 = PMData_2;
                        break;
                    case PMNum_2.PMNum_03:
                        eJCounter.parameterEJ.Param_03 = PMData_2;
                        break;
                    case PMNum_2.PMNum_04:
                        // Slots 04, 06 and 07 are split per channel: channel Define.Number_1
                        // writes the A slot, Define.Number_2 writes the B slot, and any other
                        // channel drops the data.
                        if (chID == Define.Number_1)
                        {
                            eJCounter.parameterEJ.Param_04_A = PMData_2;
                        }
                        else if (chID == Define.Number_2)
                        {
                            eJCounter.parameterEJ.Param_04_B = PMData_2;
                        }
                        break;
                    case PMNum_2.PMNum_05:
                        eJCounter.parameterEJ.Param_05 = PMData_2;
                        break;
                    case PMNum_2.PMNum_06:
                        if (chID == Define.Number_1)
                        {
                            eJCounter.parameterEJ.Param_06_A = PMData_2;
                        }
                        else if (chID == Define.Number_2)
                        {
                            eJCounter.parameterEJ.Param_06_B = PMData_2;
                        }
                        break;
                    case PMNum_2.PMNum_07:
                        if (chID == Define.Number_1)
                        {
                            eJCounter.parameterEJ.Param_07_A = PMData_2;
                        }
                        else if (chID == Define.Number_2)
                        {
                            eJCounter.parameterEJ.Param_07_B = PMData_2;
                        }
                        break;
                    case PMNum_2.PMNum_08:
                        eJCounter.parameterEJ.Param_08 = PMData_2;

                        // Slot 08 is also copied to the Tolerance of each channel of this counter.
                        if (eJCounter.ListCH != null)
                        {
                            foreach (var ch in eJCounter.ListCH)
                            {
                                ch.Tolerance = eJCounter.parameterEJ.Param_08;
                            }
                        }

                        break;
                    case PMNum_2.PMNum_09:
                        eJCounter.parameterEJ.Param_09 = PMData_2;
                        break;
                    case PMNum_2.PMNum_10:
                        eJCounter.parameterEJ.Param_10 = PMData_2;
                        break;
                    case PMNum_2.PMNum_11:
                        eJCounter.parameterEJ.Param_11 = PMData_2;
                        break;
                    case PMNum_2.PMNum_12:
                        eJCounter.parameterEJ.Param_12 = PMData_2;
                        break;
                    case PMNum_2.PMNum_13:
                        eJCounter.parameterEJ.Param_13 = PMData_2;
                        break;
                    case PMNum_2.PMNum_14:
                        eJCounter.parameterEJ.Param_14 = PMData_2;
                        break;
                    case PMNum_2.PMNum_15:
                        eJCounter.parameterEJ.Param_15 = PMData_2;
                        break;
                    case PMNum_2.PMNum_16:
                        eJCounter.parameterEJ.Param_16 = PMData_2;
                        break;
                    case PMNum_2.PMNum_17:
                        eJCounter.parameterEJ.Param_17 = PMData_2;
                        break;
                    case PMNum_2.PMNum_18:
                        eJCounter.parameterEJ.Param_18 = PMData_2;
                        break;
                    case PMNum_2.PMNum_19:
                        eJCounter.parameterEJ.Param_19 = PMData_2;
                        break;
                    case PMNum_2.PMNum_20:
                        eJCounter.parameterEJ.Param_20 = PMData_2;
                        break;
                    case PMNum_2.PMNum_22:
                        eJCounter.parameterEJ.Param_22 = PMData_2;
                        break;
                }
            }
            catch (System.Exception)
            {

                // Rethrows unchanged; MappingResponseEjParam catches the exception and logs it.
                throw;
            }
        }

        #endregion mapping param

        #region mapping param network

        /// <summary>
        /// Mapping response Network
        /// </summary>
        /// <param name="moduleIF"></param>
        /// <param name="commandKey"></param>
        /// <param name="response"></param>
        public void MappingResponseNetwork(ModuleIF moduleIF, Utility.CommandKey commandKey, string response)
        {
            try
            {
                if (moduleIF == null || string.IsNullOrEmpty(response) || response.Length == 0)
                {
                    return;
                }

                // Each network command stores the field at Define.Index_3 as text in one module
                // property; too few fields throws IndexOutOfRangeException, which is caught and
                // logged.
                string[] data = response.Split(Define.COMMA);
                switch (commandKey)
                {
                    case Utility.CommandKey.FMA:
                        moduleIF.IFModuleF_MACAddr = data[Define.Index_3];
                        break;

                    case Utility.CommandKey.FIM:
                        moduleIF.IFModuleF_IPMode = data[Define.Index_3];
                        break;

                    case Utility.CommandKey.FIP:
                        moduleIF.IFModuleF_IPAddr = data[Define.Index_3];
                        break;

                    case Utility.CommandKey.FDM:
                        moduleIF.IFModuleF_DHCPMode = data[Define.Index_3];
                        break;

                    case Utility.CommandKey.FNK:
                        moduleIF.IFModuleF_SubNetMask = data[Define.Index_3];
                        break;

                    case Utility.CommandKey.FGW:
                        moduleIF.IFModuleF_DefaultGW = data[Define.Index_3];
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("MappingResponseNetwork " + ex.Message);
            }
        }

        #endregion mapping param network
    }
}
