/*
 * Sends per-channel counter commands (preset to zero, preset clear, preset value, peak mode, peak
 * clear) to the current module and then refreshes the view model from the device. It also
 * validates tolerance limits and preset text, copies XML template values into the channel fields,
 * and fills the comboboxes. Each device action builds one command from a fixed template, the
 * selected counter id and a channel digit. It wraps that command in a one-item queue for
 * CounterSettingHandleData, sends it, disposes it, requests channel data, waits, and reloads the
 * selected device data. Every action follows the same order of state handling: both channel names
 * and a count snapshot from Utility.GetValueCount are taken first, then after the refresh the
 * names are written back and GetOldValueCount receives the snapshot. The bool-returning helpers
 * validate and send, while their wrappers own the wait cursor, restore state and show the success
 * dialog only when the helper returned true.
 */
using C1.WPF.C1Chart;
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Services;
using SyveDex.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyveDex.Xml.Model;

namespace SyveDex.ViewModel
{
    public partial class CounterSettingViewModel : BaseViewModel
    {
        /// <summary>
        /// CHs the preset.
        /// </summary>
        /// <param name="chName">Name of the ch.</param>
        private void CHPresetZero(string chName)
        {
            //keep old values
            string ch1Name = this.TxtCH1_name;
            // Sets the chosen channel's preset to zero on the current module: the CH1_NAME case
            // targets channel 1 and CH2_NAME targets channel 2. Any other name sends nothing, but
            // the saved names are still written back at the end.
            string ch2Name = this.TxtCH2_name;
            // The snapshot is taken before any command goes out, so it holds the counts from
            // before the device refresh; that is the value later handed to GetOldValueCount.
            var oldCountValue = Utility.GetValueCount();

            switch (chName)
            {
                case CH1_NAME:
                    try
                    {
                        // The wait cursor is set inside each case and cleared on both the success
                        // path and the catch path, so an unrecognised channel name never changes
                        // the cursor.
                        Mouse.OverrideCursor = Cursors.Wait;
                        string cmdCHPreset_ch1 = "SPR,0{0}1,+0000000000";
                        // Worked example: with EJCounterSelectedId equal to 3 the template becomes
                        // "SPR,031,+0000000000". The trailing 1 selects channel 1 and the value
                        // field is fixed at zero; Utility.FormatCommand then produces the string
                        // that is actually queued.
                        cmdCHPreset_ch1 = string.Format(cmdCHPreset_ch1, EJCounterSelectedId);
                        cmdCHPreset_ch1 = Utility.FormatCommand(cmdCHPreset_ch1);

                        // Exactly one command is sent per action: a one-item queue tagged with the
                        // current module's serial number goes to CounterSettingHandleData, which
                        // is disposed as soon as SendData returns.
                        Queue<CommandInfo> queue = new Queue<CommandInfo>();
                        CommandInfo commandInfo = new CommandInfo();
                        commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
                        commandInfo.Command = cmdCHPreset_ch1;
                        queue.Enqueue(commandInfo);
                        CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
                        handleData.SendData();
                        handleData.Dispose();

                        //after send to device done and then read new data and refresh to screen
                        SendCommandReadCHDataFromDevice();
                        // Blocks the calling thread for half a second between the channel data
                        // request and the device data read. The read must come after the request
                        // for the refreshed values to reach the screen.
                        System.Threading.Thread.Sleep(500);
                        GetIFSelectedDeviceData();

                        //only when set Preset success then take old count values and show to UI
                        GetOldValueCount(oldCountValue);

                        Mouse.OverrideCursor = null;
                        // Reached only when sending and refreshing raised no exception; on failure
                        // the user sees no dialog and the error goes only to the log.
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    catch (Exception ex)
                    {
                        Mouse.OverrideCursor = null;
                        // Only the exception message is logged, not the stack trace.
                        _logger.Error("Error " + ex.Message);
                    }
                    break;
                case CH2_NAME:
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        // Same sequence as the channel 1 case; only the channel digit after the
                        // counter id changes, so id 3 gives "SPR,032,+0000000000".
                        string cmdCHPreset_ch2 = "SPR,0{0}2,+0000000000";
                        cmdCHPreset_ch2 = string.Format(cmdCHPreset_ch2, EJCounterSelectedId);
                        cmdCHPreset_ch2 = Utility.FormatCommand(cmdCHPreset_ch2);

                        Queue<CommandInfo> queue = new Queue<CommandInfo>();
                        CommandInfo commandInfo = new CommandInfo();
                        commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
                        commandInfo.Command = cmdCHPreset_ch2;
                        queue.Enqueue(commandInfo);
                        CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
                        handleData.SendData();
                        handleData.Dispose();

                        //after send to device done and then read new data and refresh to screen
                        SendCommandReadCHDataFromDevice();
                        System.Threading.Thread.Sleep(500);
                        GetIFSelectedDeviceData();

                        //only when set Preset success then take old count values and show to UI
                        GetOldValueCount(oldCountValue);

                        Mouse.OverrideCursor = null;
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    catch (Exception ex)
                    {
                        Mouse.OverrideCursor = null;
                        _logger.Error("Error " + ex.Message);
                    }
                    break;
                // An unrecognised channel name sends nothing, shows nothing and leaves the cursor
                // as it was.
                default:
                    break;
            }

            //we must keep name when refresh data
            this.TxtCH1_name = ch1Name;
            // These assignments run after the switch, so the names are restored on every path,
            // including the exception and unknown-channel paths.
            this.TxtCH2_name = ch2Name;
        }

        /// <summary>
        /// CHs the preset clear.
        /// </summary>
        /// <param name="chName">Name of the ch.</param>
        private void CHPresetClear(string chName)
        {
            //keep old values
            string ch1Name = this.TxtCH1_name;
            // Mirrors CHPresetZero but sends a clear command that carries no value field. The name
            // capture, snapshot, refresh, cursor and dialog handling are the same.
            string ch2Name = this.TxtCH2_name;
            var oldCountValue = Utility.GetValueCount();

            switch (chName)
            {
                case CH1_NAME:
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        // With EJCounterSelectedId equal to 3 this becomes "PCL,031" before
                        // FormatCommand; the channel 2 case below yields "PCL,032".
                        string cmdCHPreset_ch1 = "PCL,0{0}1";
                        cmdCHPreset_ch1 = string.Format(cmdCHPreset_ch1, EJCounterSelectedId);
                        cmdCHPreset_ch1 = Utility.FormatCommand(cmdCHPreset_ch1);

                        Queue<CommandInfo> queue = new Queue<CommandInfo>();
                        CommandInfo commandInfo = new CommandInfo();
                        commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
                        commandInfo.Command = cmdCHPreset_ch1;
                        queue.Enqueue(commandInfo);
                        CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
                        handleData.SendData();
                        handleData.Dispose();

                        //after send to device done and then read new data and refresh to screen
                        SendCommandReadCHDataFromDevice();
                        // Same half-second pause between the channel data request and the device
                        // data read as in the preset-to-zero path.
                        System.Threading.Thread.Sleep(500);
                        GetIFSelectedDeviceData();

                        //only when set Preset Clear success then take old count values and show to UI
                        GetOldValueCount(oldCountValue);

                        Mouse.OverrideCursor = null;
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    catch (Exception ex)
                    {
                        Mouse.OverrideCursor = null;
                        // A failure here is only logged, and the names are still restored after
                        // the switch.
                        _logger.Error("Error " + ex.Message);
                    }
                    break;
                case CH2_NAME:
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        // Identical to the channel 1 case except for the trailing channel digit 2.
                        string cmdCHPreset_ch2 = "PCL,0{0}2";
                        cmdCHPreset_ch2 = string.Format(cmdCHPreset_ch2, EJCounterSelectedId);
                        cmdCHPreset_ch2 = Utility.FormatCommand(cmdCHPreset_ch2);

                        Queue<CommandInfo> queue = new Queue<CommandInfo>();
                        CommandInfo commandInfo = new CommandInfo();
                        commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
                        commandInfo.Command = cmdCHPreset_ch2;
                        queue.Enqueue(commandInfo);
                        CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
                        handleData.SendData();
                        handleData.Dispose();

                        //after send to device done and then read new data and refresh to screen
                        SendCommandReadCHDataFromDevice();
                        System.Threading.Thread.Sleep(500);
                        GetIFSelectedDeviceData();

                        //only when set Preset Clear success then take old count values and show to UI
                        GetOldValueCount(oldCountValue);

                        Mouse.OverrideCursor = null;
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    catch (Exception ex)
                    {
                        Mouse.OverrideCursor = null;
                        _logger.Error("Error " + ex.Message);
                    }
                    break;
                // Unknown channel names fall through with no command, no cursor change and no
                // message.
                default:
                    break;
            }

            //we must keep name when refresh data
            this.TxtCH1_name = ch1Name;
            this.TxtCH2_name = ch2Name;
        }

        /// <summary>
        /// Wraps CHPresetSetting, which does the validation, the sending and the device refresh
        /// itself, so this method does no second refresh. It only handles the cursor, the name
        /// restore, the count snapshot and the dialog.
        /// </summary>
        private void CHPresetSettingApply(string chName)
        {
            // The cursor is set before validation runs, so it is still the wait cursor while any
            // validation message box from ValidatePreset is on screen.
            Mouse.OverrideCursor = Cursors.Wait;
            //keep old values
            string ch1Name = this.TxtCH1_name;
            string ch2Name = this.TxtCH2_name;
            // Captured before CHPresetSetting sends anything, so it reflects the counts from
            // before the refresh.
            var oldCountValue = Utility.GetValueCount();

            // Returns false when validation fails or sending the command threw, and then no
            // success message is shown.
            var sucess = CHPresetSetting(chName);

            //we must keep name when refresh data
            this.TxtCH1_name = ch1Name;
            // Names are put back before GetOldValueCount runs, the same order used by the other
            // actions.
            this.TxtCH2_name = ch2Name;

            //only when set Preset success then take old count values and show to UI
            GetOldValueCount(oldCountValue);

            // The cursor is reset before the dialog so the message box does not appear under the
            // wait cursor.
            Mouse.OverrideCursor = null;

            if (sucess)
            {
                MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Validates the typed preset for one channel and, if it passes, sends it and refreshes
        /// from the device. Returns true only when validation passed and nothing threw; returns
        /// false for an unknown channel name.
        /// </summary>
        private bool CHPresetSetting(string chName)
        {
            // Both cases overwrite this before building the command, so the initial text is never
            // sent.
            string presetValue = "0";


            switch (chName)
            {
                case CH1_NAME:
                    // With isPersetSetting true, an empty preset is rejected with
                    // PresetRequiredMessage and non-numeric text with
                    // SPresetNotCorrectFormatMessage. The display mode checks in ValidatePreset do
                    // not apply here, and ValidatePreset shows its own dialog, so this method adds
                    // none.
                    var validCH1 = ValidatePreset(this.TxtCH1_Preset_value, true, true);
                    if (validCH1)
                    {
                        try
                        {
                            string cmdCHPreset_ch1 = "SPR,0{0}1,{1}";
                            // StringDataConverter turns the preset text into the device value
                            // using the key of the selected unit (parameter 22). Any exception
                            // from the conversion is caught below and makes the method return
                            // false.
                            presetValue = StringDataConverter.GetStringFromDouble(TxtCH1_Preset_value, Cmb_param_22_unit_selected.Key);

                            // Worked example: with id 3 and a converted value V the command is
                            // "SPR,031,V". Unlike CHPresetZero, the value field here comes from
                            // the user's preset.
                            cmdCHPreset_ch1 = string.Format(cmdCHPreset_ch1, EJCounterSelectedId, presetValue);
                            cmdCHPreset_ch1 = Utility.FormatCommand(cmdCHPreset_ch1);

                            Queue<CommandInfo> queue = new Queue<CommandInfo>();
                            CommandInfo commandInfo = new CommandInfo();
                            commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
                            commandInfo.Command = cmdCHPreset_ch1;
                            queue.Enqueue(commandInfo);
                            CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
                            handleData.SendData();
                            handleData.Dispose();

                            //after send to device done and then read new data and refresh to screen
                            SendCommandReadCHDataFromDevice();
                            // Same half-second pause as the other actions before reading the
                            // selected device data.
                            System.Threading.Thread.Sleep(500);
                            GetIFSelectedDeviceData();
                        }
                        catch (Exception ex)
                        {
                            // Clearing the flag on an exception makes the wrapper skip the success
                            // dialog; the error itself is only logged.
                            validCH1 = false;
                            _logger.Error("Error " + ex.Message);
                        }
                    }
                    // False when validation failed or sending threw.
                    return validCH1;

                case CH2_NAME:
                    // CH2 passes isCh1 false, but because isPersetSetting is true that flag does
                    // not change the result.
                    var validCH2 = ValidatePreset(this.TxtCH2_Preset_value, false, true);

                    if (validCH2)
                    {
                        try
                        {
                            string cmdCHPreset_ch2 = "SPR,0{0}2,{1}";
                            // Both channels convert with the same unit selection from parameter
                            // 22.
                            presetValue = StringDataConverter.GetStringFromDouble(TxtCH2_Preset_value, Cmb_param_22_unit_selected.Key);


                            cmdCHPreset_ch2 = string.Format(cmdCHPreset_ch2, EJCounterSelectedId, presetValue);
                            cmdCHPreset_ch2 = Utility.FormatCommand(cmdCHPreset_ch2);

                            Queue<CommandInfo> queue = new Queue<CommandInfo>();
                            CommandInfo commandInfo = new CommandInfo();
                            commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
                            commandInfo.Command = cmdCHPreset_ch2;
                            queue.Enqueue(commandInfo);
                            CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
                            handleData.SendData();
                            handleData.Dispose();

                            //after send to device done and then read new data and refresh to screen
                            SendCommandReadCHDataFromDevice();
                            System.Threading.Thread.Sleep(500);
                            GetIFSelectedDeviceData();
                        }
                        catch (Exception ex)
                        {
                            validCH2 = false;
                            _logger.Error("Error " + ex.Message);
                        }

                    }

                    // False when validation failed or sending threw.
                    return validCH2;

                default:
                    break;
            }

            // Reached only for an unrecognised channel name.
            return false;
        }


        /// <summary>
        /// CHs the peak setting apply.
        /// </summary>
        /// <param name="chName">Name of the ch.</param>
        private void CHPeakSettingApply(string chName)
        {

            // Unlike the preset wrapper, this method always waits and refreshes after
            // CHPeakSetting, even when it returned false. The helper only requests channel data
            // and leaves the device data read to this method.
            Mouse.OverrideCursor = Cursors.Wait;
            //keep old values
            string ch1Name = this.TxtCH1_name;
            string ch2Name = this.TxtCH2_name;
            var oldCountValue = Utility.GetValueCount();

            // The success message appears only when the command was sent.
            var sucess = CHPeakSetting(chName);
            //after send to device done and then read new data and refresh to screen
            //but we need to wait machine process data for peak setting
            System.Threading.Thread.Sleep(1000);
            // This read follows the one-second pause, which comes after the helper's channel data
            // request when a command was sent.
            GetIFSelectedDeviceData();

            //we must keep name when refresh data
            this.TxtCH1_name = ch1Name;
            // Restored after the refresh so that the names typed by the user stay on screen.
            this.TxtCH2_name = ch2Name;

            //only when set Peak success then take old count values and show to UI
            GetOldValueCount(oldCountValue);


            Mouse.OverrideCursor = null;
            // False covers no peak mode selected, an exception while sending, or an unknown
            // channel name.
            if (sucess)
            {
                MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Sends the selected peak mode for one channel. Returns true after sending and requesting
        /// channel data; returns false when no mode is selected, when sending throws, or for an
        /// unknown name. It neither waits nor reads device data, since CHPeakSettingApply does
        /// both.
        /// </summary>
        private bool CHPeakSetting(string chName)
        {
            var oldCountValue = Utility.GetValueCount();

            switch (chName)
            {
                case CH1_NAME:
                    try
                    {

                        // With no peak mode selected nothing is sent and the result is false; the
                        // caller still refreshes but shows no success message.
                        if (this.CmbCH1_PeakMode_selected != null)
                        {
                            string cmdCHPeak_ch1 = "SPK,0{0}1,{1}";
                            // The key of the selected combobox item becomes the value field: for
                            // id 3 and key K the command is "SPK,031,K".
                            string key = this.CmbCH1_PeakMode_selected.Key;


                            cmdCHPeak_ch1 = string.Format(cmdCHPeak_ch1, EJCounterSelectedId, key);
                            cmdCHPeak_ch1 = Utility.FormatCommand(cmdCHPeak_ch1);

                            Queue<CommandInfo> queue = new Queue<CommandInfo>();
                            CommandInfo commandInfo = new CommandInfo();
                            commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
                            commandInfo.Command = cmdCHPeak_ch1;
                            queue.Enqueue(commandInfo);
                            CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
                            handleData.SendData();
                            handleData.Dispose();

                            //after send to device done and then read new data and refresh to screen
                            SendCommandReadCHDataFromDevice();
                            // Returning straight after the request leaves the one-second wait and
                            // the device data read to the caller.
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }
                    catch (Exception ex)
                    {
                        // After logging, control falls to the return false below, so the caller
                        // shows no success dialog.
                        _logger.Error("Error " + ex.Message);
                    }
                    return false;
                case CH2_NAME:
                    try
                    {
                        if (this.CmbCH2_PeakMode_selected != null)
                        {
                            string cmdCHPeak_ch2 = "SPK,0{0}2,{1}";
                            // Same as channel 1 with the channel 2 combobox and channel digit 2.
                            string key = this.CmbCH2_PeakMode_selected.Key;

                            cmdCHPeak_ch2 = string.Format(cmdCHPeak_ch2, EJCounterSelectedId, key);
                            cmdCHPeak_ch2 = Utility.FormatCommand(cmdCHPeak_ch2);

                            Queue<CommandInfo> queue = new Queue<CommandInfo>();
                            CommandInfo commandInfo = new CommandInfo();
                            commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
                            commandInfo.Command = cmdCHPeak_ch2;
                            queue.Enqueue(commandInfo);
                            CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
                            handleData.SendData();
                            handleData.Dispose();

                            //after send to device done and then read new data and refresh to screen
                            SendCommandReadCHDataFromDevice();
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Error " + ex.Message);
                    }
                    return false;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// CHs the peak clear.
        /// </summary>
        /// <param name="chName">Name of the ch.</param>
        private void CHPeakClear(string chName)
        {
            //keep old values
            string ch1Name = this.TxtCH1_name;
            // Same flow as CHPresetClear with a peak clear command. The wait cursor is set only
            // inside a recognised case, and on success the dialog follows the refresh and the
            // count restore.
            string ch2Name = this.TxtCH2_name;
            var oldCountValue = Utility.GetValueCount();

            switch (chName)
            {
                case CH1_NAME:
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        // For id 3 this becomes "PKC,031"; the channel 2 case gives "PKC,032".
                        string cmdCHPeak_ch1 = "PKC,0{0}1";
                        cmdCHPeak_ch1 = string.Format(cmdCHPeak_ch1, EJCounterSelectedId);
                        cmdCHPeak_ch1 = Utility.FormatCommand(cmdCHPeak_ch1);

                        Queue<CommandInfo> queue = new Queue<CommandInfo>();
                        CommandInfo commandInfo = new CommandInfo();
                        commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
                        commandInfo.Command = cmdCHPeak_ch1;
                        queue.Enqueue(commandInfo);
                        CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
                        handleData.SendData();
                        handleData.Dispose();

                        //after send to device done and then read new data and refresh to screen
                        SendCommandReadCHDataFromDevice();
                        // Half-second pause between the channel data request and the device data
                        // read, as in the other actions.
                        System.Threading.Thread.Sleep(500);
                        GetIFSelectedDeviceData();

                        //we only when set Peak Clear success then take old count values and show to UI
                        GetOldValueCount(oldCountValue);

                        Mouse.OverrideCursor = null;
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    catch (Exception ex)
                    {
                        Mouse.OverrideCursor = null;
                        // Only the message is logged and no dialog is shown; names are still
                        // restored after the switch.
                        _logger.Error("Error " + ex.Message);
                    }
                    break;
                case CH2_NAME:
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        string cmdCHPeak_ch2 = "PKC,0{0}2";
                        cmdCHPeak_ch2 = string.Format(cmdCHPeak_ch2, EJCounterSelectedId);
                        cmdCHPeak_ch2 = Utility.FormatCommand(cmdCHPeak_ch2);

                        Queue<CommandInfo> queue = new Queue<CommandInfo>();
                        CommandInfo commandInfo = new CommandInfo();
                        commandInfo.ISerialNumber = ModuleIFCurrent.ISerialNo;
                        commandInfo.Command = cmdCHPeak_ch2;
                        queue.Enqueue(commandInfo);
                        CounterSettingHandleData handleData = new CounterSettingHandleData(ModuleIFCurrent, queue);
                        handleData.SendData();
                        handleData.Dispose();

                        //after send to device done and then read new data and refresh to screen
                        SendCommandReadCHDataFromDevice();
                        System.Threading.Thread.Sleep(500);
                        GetIFSelectedDeviceData();

                        //we only when set Peak Clear success then take old count values and show to UI
                        GetOldValueCount(oldCountValue);

                        Mouse.OverrideCursor = null;
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "CounterSettingApplySettingSuccess"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    catch (Exception ex)
                    {
                        Mouse.OverrideCursor = null;
                        _logger.Error("Error " + ex.Message);
                    }
                    break;
                // Unknown channel names send nothing and leave the cursor unchanged.
                default:
                    break;
            }
            //we must keep name when refresh data
            this.TxtCH1_name = ch1Name;
            // Runs on every path, after any refresh that happened in the switch.
            this.TxtCH2_name = ch2Name;
        }

        /// <summary>
        /// Gets the name of the c h template.
        /// </summary>
        /// <param name="xmlCHesList">The XML ch esuits.</param>
        /// <returns></returns>
        private HashSet<string> GetCHTemplateNameList(List<XmlCH> xmlCHesList)
        {
            // Collects template names into a set, so a repeated name appears once and the set's
            // order is not the list's order. An empty list gives an empty set, and a null list
            // throws when the foreach starts.
            HashSet<string> nameList = new HashSet<string>();
            foreach (var xmlCH in xmlCHesList)
            {
                nameList.Add(xmlCH.Name);
            }
            return nameList;
        }

        /// <summary>
        /// chId "1" loads the CH1 template into the CH1 fields; any other value, not only "2", goes
        /// to the CH2 fields. When the matching selected template is null, nothing changes.
        /// </summary>
        private void RefreshChAfterSelectTheTemplate(string chId)
        {
            if (chId == "1")
            {
                if (this.XmlCH1_SelectedTemplate != null)
                {
                    this.TxtCH1_name = XmlCH1_SelectedTemplate.Name;
                    this.TxtCH1_Preset_value = XmlCH1_SelectedTemplate.Preset;
                    this.TxtCH1_S1_lower = XmlCH1_SelectedTemplate.S1;
                    this.TxtCH1_S2 = XmlCH1_SelectedTemplate.S2;
                    this.TxtCH1_S3 = XmlCH1_SelectedTemplate.S3;
                    this.TxtCH1_S4_upper = XmlCH1_SelectedTemplate.S4;

                    // The loop has no break, so if several items share the template's peak mode
                    // key the last one wins. With no match, the previous selection stays.
                    foreach (var peak in this.CmbCH1_peakMode)
                    {
                        if (peak.Key == XmlCH1_SelectedTemplate.Peakmode)
                        {
                            this.CmbCH1_PeakMode_selected = peak;
                        }
                    }
                }
            }
            else
            {
                if (this.XmlCH2_SelectedTemplate != null)
                {
                    this.TxtCH2_name = XmlCH2_SelectedTemplate.Name;
                    this.TxtCH2_Preset_value = XmlCH2_SelectedTemplate.Preset;
                    this.TxtCH2_S1_lower = XmlCH2_SelectedTemplate.S1;
                    this.TxtCH2_S2 = XmlCH2_SelectedTemplate.S2;
                    this.TxtCH2_S3 = XmlCH2_SelectedTemplate.S3;
                    this.TxtCH2_S4_upper = XmlCH2_SelectedTemplate.S4;

                    // Same matching rule for CH2: the last matching key wins, and with no match
                    // the selection is left unchanged.
                    foreach (var peak in this.CmbCH2_peakMode)
                    {
                        if (peak.Key == XmlCH2_SelectedTemplate.Peakmode)
                        {
                            this.CmbCH2_PeakMode_selected = peak;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Checks a channel's S1–S4 limits against the tolerance judgement setting (parameter 08).
        /// TOLERANCE_SELECTED_0 needs S1 and S4, TOLERANCE_SELECTED_1 needs all four, and any other
        /// key accepts the channel unchecked. The first failing check shows its message and returns
        /// false, so at most one message appears per call.
        /// </summary>
        private bool ValidateByToleranceForSettingChanel(CH chSelected)
        {

            switch (Cmb_param_08_tolerance_jud_setting_selected.Key)
            {
                case TOLERANCE_SELECTED_0:
                    // Checks run in a fixed order: presence first, then parsing, then ordering, so
                    // an empty S4 is reported before a badly formatted S1.
                    if (string.IsNullOrEmpty(chSelected.S1))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S1RequiredMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    if (string.IsNullOrEmpty(chSelected.S4))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S4RequiredMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    double s1_Dou;
                    double s4_Dou;

                    // double.TryParse without a format provider uses the current culture, so the
                    // decimal separator it accepts depends on system settings.
                    if (!double.TryParse(chSelected.S1, out s1_Dou))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S1NotCorrectFormatMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    if (!double.TryParse(chSelected.S4, out s4_Dou))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S4NotCorrectFormatMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    // Only a strict greater-than fails: S1 "5" with S4 "5" passes, while S1 "6"
                    // with S4 "5" shows S1SmallerS4Message.
                    if (s1_Dou > s4_Dou)
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S1SmallerS4Message"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    break;
                case TOLERANCE_SELECTED_1:
                    if (string.IsNullOrEmpty(chSelected.S1))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S1RequiredMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    if (string.IsNullOrEmpty(chSelected.S2))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S2RequiredMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    if (string.IsNullOrEmpty(chSelected.S3))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S3RequiredMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    if (string.IsNullOrEmpty(chSelected.S4))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S4RequiredMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    double s1Value;
                    double s2Value;
                    double s3Value;
                    double s4Value;

                    // All four values must be present before any is parsed; the first text that
                    // fails to parse is the one reported.
                    if (!double.TryParse(chSelected.S1, out s1Value))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S1NotCorrectFormatMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    if (!double.TryParse(chSelected.S2, out s2Value))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S2NotCorrectFormatMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    if (!double.TryParse(chSelected.S3, out s3Value))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S3NotCorrectFormatMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    if (!double.TryParse(chSelected.S4, out s4Value))
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S4NotCorrectFormatMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    // Requires S1 ≤ S2 ≤ S3 ≤ S4, checked pairwise from the left. For S1 2, S2 5,
                    // S3 4, S4 9 the first pair passes and the S2 against S3 check fails with
                    // S2SmallerS3Message.
                    if (s1Value > s2Value)
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S1SmallerS2Message"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    if (s2Value > s3Value)
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S2SmallerS3Message"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    if (s3Value > s4Value)
                    {
                        MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "S3SmallerS4Message"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    break;
                // Any other tolerance setting leaves the limits unchecked and the method returns
                // true.
                default:
                    break;
            }


            return true;
        }

        /// <summary>
        /// With isPersetSetting true (the path used before sending a preset), the value is required
        /// and must parse as a number. With it false (the default), an empty preset is accepted and
        /// a non-empty one is checked against the display mode chosen in parameter 03.
        /// </summary>
        private bool ValidatePreset(string preset, bool isCh1, bool isPersetSetting = false)
        {
            //we use different validation for preset setting and save temapleate
            if (string.IsNullOrEmpty(preset) && isPersetSetting)
            {
                MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "PresetRequiredMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            // Worked example: ValidatePreset("", true) returns true with no message, while
            // ValidatePreset("", true, true) shows PresetRequiredMessage and returns false.
            if (string.IsNullOrEmpty(preset) && !isPersetSetting)
            {
                return true;
            }

            if (isPersetSetting)
            {
                if (string.IsNullOrEmpty(preset))
                {
                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "PresetRequiredMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                double preset_Dou;

                // Example: "12.5" passes, while "12a" shows SPresetNotCorrectFormatMessage and
                // returns false.
                if (!double.TryParse(preset, out preset_Dou))
                {
                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "SPresetNotCorrectFormatMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            else if (isCh1)
            {
                double preset_ch1_Dou;

                // For CH1, non-numeric text is allowed only in display mode
                // DISPLAY_MODE_SELECTED_5. The short-circuit && skips parsing entirely in that
                // mode.
                if (Cmb_param_03_display_mode_selected.Key != DISPLAY_MODE_SELECTED_5
                     && !double.TryParse(preset, out preset_ch1_Dou))
                {
                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "SPresetNotCorrectFormatMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            else
            {
                double preset_ch2_Dou;

                // CH2 is looser: modes DISPLAY_MODE_SELECTED_5, 6 and 7 all skip the numeric
                // check. So "abc" for CH2 in mode 6 returns true, while the same text for CH1 in
                // mode 6 fails.
                if (Cmb_param_03_display_mode_selected.Key != DISPLAY_MODE_SELECTED_5
                    && Cmb_param_03_display_mode_selected.Key != DISPLAY_MODE_SELECTED_6
                    && Cmb_param_03_display_mode_selected.Key != DISPLAY_MODE_SELECTED_7
                    && !double.TryParse(preset, out preset_ch2_Dou))
                {
                    MessageBox.Show(MessageBoxView.GetMessageOfKey(string.Empty, "SPresetNotCorrectFormatMessage"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Fills the comboboxes and selects their default values.
        /// </summary>
        private void GetInitDefaultComboboxs()
        {
            // Fills each parameter combobox in turn, then the unit list and both channels' peak
            // mode lists.
            GetParam_01_keyProtect();
            GetParam_03_displayMode();
            GetParam_04_resolution_A_Parameters();
            GetParam_04_resolution_B_Parameters();
            GetParam_05_detectFunction();
            GetParam_06_countDirection_A_Parameters();
            GetParam_06_countDirection_B_Parameters();
            GetParam_07_originDirection_A_Parameters();
            GetParam_07_originDirection_B_Parameters();
            GetParam_08_tolerance_jud_setting();
            GetParam_09_display_at_start();
            GetParam_10_err_all_go();
            GetParam_11_CH_couplingSelection();
            GetParam_12_originRedetection();
            GetParam_13_PresetIO();
            GetParam_14_ch_affectedClear();
            GetParam_15_peakValuePreset();
            GetParam_16_smooting();
            GetParam_17_speedSample();
            GetParam_18_hideLowestOrder();
            GetParam_19_arbitaryId();
            GetParam_20_powerSave();

            GetParam_22_unit();
            GetCH1_PeakModes();
            GetCH2_PeakModes();

            // Called after every fill call above, so the default selections are made against lists
            // that are already populated.
            GetComboboxSelectedDefault();
        }



    }
}
