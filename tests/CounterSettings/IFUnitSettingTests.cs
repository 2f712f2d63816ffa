/*
 * Checks IFUnitSettingViewModel.ApplyToUnit, which returns null when it applies the settings and a
 * message key when it rejects them. Each test runs inside a TempSettingsFolder, and the last test
 * looks under its Root for the unit's IF folder. Shared static lists (ThreadCheckUSB's connected
 * units and listModuleIFReadXML) are restored in finally blocks, so no state reaches later tests.
 * The cases cover a trimmed name reaching both the unit and its saved file, a single queued
 * command for a changed IP, and rejected IDs that leave the unit and its folder untouched.
 */
using SyveDex.Entities;
using SyveDex.Helpers;
using SyveDex.Services;
using SyveDex.ViewModel;
using System.Collections.Generic;
using Xunit;

namespace SyveDex.Tests.CounterSettings
{
    /// <summary>
    /// The IF unit setting dialog's apply. The counter setting dialog's view model builds Brushes in
    /// its field initialisers and cannot load under Mono, so it has no tests here.
    /// </summary>
    public class IFUnitSettingTests
    {
        private static ModuleIF NewModule()
        {
            // ID "1" and name "Old" are the values that the rejection test expects to survive a
            // failed apply.
            ModuleIF module = new ModuleIF { ISerialNo = "SN-IFSET", IFModuleID = "1", Name = "Old" };
            EJCounter counter = new EJCounter { EJCounterID = "01" };
            counter.ListCH[0].ID_IFEJForCH = "1011";
            counter.ListCH[1].ID_IFEJForCH = "1012";
            module.ListEJCounter = new List<EJCounter> { counter };
            return module;
        }

        /// <summary>
        /// With a new ID the channels' IDs follow through Utility.UpdateIDForListComponet, which
        /// reaches MainScreen (a Window) and cannot run under Mono; the ID is kept here.
        /// </summary>
        [Fact]
        public void TheNameIsAppliedToTheUnitAndItsFile()
        {
            using (new TempSettingsFolder())
            {
                ModuleIF module = NewModule();
                // The name is padded with spaces, and the assert below expects "Line A", so
                // ApplyToUnit trims it; TxtIFModuleID is not set, so the ID stays "1".
                IFUnitSettingViewModel viewModel = new IFUnitSettingViewModel(module) { TxtName = " Line A " };

                Assert.Null(viewModel.ApplyToUnit());
                try
                {
                    Assert.Equal(new[] { "Line A", "1" }, new[] { module.Name, module.IFModuleID });
                    // The unit is read back from the saved XML by its serial number, which shows
                    // that the name reached the file and not only the object in memory.
                    ModuleIF read = XMLHelper.Instance.GetIFDeviceFromXmlData(module.ISerialNo, false);
                    Assert.Equal(new[] { "Line A", "1" }, new[] { read.Name, read.IFModuleID });
                }
                finally
                {
                    // Clears the shared listModuleIFReadXML so that whatever this test put in it
                    // does not reach later tests.
                    ThreadCheckUSB.listModuleIFReadXML.Clear();
                }
            }
        }

        [Fact]
        public void OnlyChangedNetworkSettingsOfANetworkUnitAreWritten()
        {
            using (new TempSettingsFolder())
            {
                ModuleIF module = NewModule();
                module.IFModuleF_Wver = "V1.00EN";
                module.IFModuleF_IPAddr = "192.168.0.10";
                module.IFModuleF_SubNetMask = "255.255.255.0";
                // Only TxtIPAddr differs from the unit's current values, so the queue should hold
                // a WIP command and nothing for the unchanged subnet mask.
                IFUnitSettingViewModel viewModel = new IFUnitSettingViewModel(module) { TxtIPAddr = "192.168.0.20" };

                Assert.Null(viewModel.ApplyToUnit());

                // GetCommand takes the next queued command off the queue, so the null result on
                // the following line shows that exactly one command was queued.
                Assert.Equal("WIP,00x0,192.168.0.20\r\n", CommandModel.Instance.GetCommand(module).Command);
                Assert.Null(CommandModel.Instance.GetCommand(module));
                // Besides queuing the command, the apply also updates the unit object's IP.
                Assert.Equal("192.168.0.20", module.IFModuleF_IPAddr);
            }
        }

        /// <summary>
        /// "12" has two digits, "0" is rejected as invalid, and "2" is already held by the other
        /// connected unit added below.
        /// </summary>
        [Theory]
        [InlineData("12", "IFUnitIdInvalidMessage")]
        [InlineData("0", "IFUnitIdInvalidMessage")]
        [InlineData("2", "IFUnitIdUsedMessage")]
        public void AnIdThatIsNotOneFreeDigitIsRejected(string id, string messageKey)
        {
            using (TempSettingsFolder folder = new TempSettingsFolder())
            {
                ModuleIF module = NewModule();
                ModuleIF other = new ModuleIF { ISerialNo = "SN-OTHER", IFModuleID = "2" };
                // The other unit is put in the shared connected list so that ID "2" counts as
                // used; finally removes it again.
                ThreadCheckUSB.GetlistModuleIFConnect().Add(other);
                try
                {
                    IFUnitSettingViewModel viewModel = new IFUnitSettingViewModel(module) { TxtName = "New", TxtIFModuleID = id };

                    Assert.Equal(messageKey, viewModel.ApplyToUnit());
                    // A rejected apply changes neither the name nor the ID, even though TxtName
                    // was set.
                    Assert.Equal(new[] { "Old", "1" }, new[] { module.Name, module.IFModuleID });
                    // No IF/<serial> folder under the temporary root means nothing was saved for
                    // the rejected unit.
                    Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(folder.Root, "IF", module.ISerialNo)));
                }
                finally
                {
                    ThreadCheckUSB.GetlistModuleIFConnect().Remove(other);
                }
            }
        }
    }
}
