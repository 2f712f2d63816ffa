/*
 * Drives the unit protocol without a device. Drain reads queued commands from CommandModel's
 * queue, and Reply feeds device replies, one line at a time, to
 * CommandHandle.MappingResponseModuleIF. Replies are comma-separated lines whose second field
 * addresses the unit ("00x0") or a counter channel. For example, "0021" is counter 02 channel 1,
 * which becomes channel ID 1021 on unit 1, as the asserts show. The tests cover handshake and
 * setting-request order, counters created from identify replies, renaming of counter IDs, count
 * scaling, error status, and line splitting in Utility.HandleDataReceive.
 */
using SyveDex.Entities;
using SyveDex.Services;
using SyveDex.Utilities;
using SyveDex.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SyveDex.Tests.Devices
{
    public class DeviceCommunicationTests
    {
        private static ModuleIF NewModule()
        {
            ModuleIF module = new ModuleIF { ISerialNo = "SN-TEST", IFModuleID = "1", StatusConnectComPort = Utility.StatusConnectComPort.NotConnectedyet };
            module.SerialPort.PortName = "COM_TEST";
            module.SerialPort.ISerialNo = module.ISerialNo;
            return module;
        }

        private static string[] Drain(ModuleIF module)
        {
            List<string> commands = new List<string>();
            // GetCommand returns null once the queue is empty, so this loop takes every queued
            // command in order and leaves the queue empty for the next step.
            for (CommandInfo command = CommandModel.Instance.GetCommand(module); command != null; command = CommandModel.Instance.GetCommand(module))
            {
                commands.Add(command.Command);
            }
            return commands.ToArray();
        }

        private static void Reply(ModuleIF module, params string[] lines)
        {
            foreach (string line in lines)
            {
                CommandHandle.Instance.MappingResponseModuleIF(module, line);
            }
        }

        /// <summary>
        /// A unit with one counter "01" whose parameters say mm (22 = 00) at resolution 01.
        /// </summary>
        private static ModuleIF IdentifiedModule()
        {
            ModuleIF module = NewModule();
            // FNM reports one counter, and FCI lists counter IDs in two-character slots with FF
            // for unused ones. The GPM replies set parameter 22 (unit) for channel 1 and parameter
            // 04 (resolution) for both channels.
            Reply(module, "FIV,00x0,0,V1.00,00", "FNM,00x0,0,1,00", "FCI,00x0,0,01FFFFFFFFFFFFFF,00",
                "GPM,0011,0,22,00,00", "GPM,0011,0,04,01,00", "GPM,0012,0,04,01,00");
            return module;
        }

        [Fact]
        public void ConnectQueuesTheHandshakeThenTheSettingRequests()
        {
            ModuleIF module = NewModule();
            CommandHandle.Instance.MappingCommandInitial(module);
            // MappingCommandInitial queues exactly these four handshake commands, in this order.
            Assert.Equal(new[] { "FSE,00x0\r\n", "FIV,00x0\r\n", "FNM,00x0\r\n", "FCI,00x0\r\n" }, Drain(module));

            // These replies create counter 01 with its channels, which SendCommandGetSetting needs
            // before it can queue requests for 0011 and 0012.
            Reply(module, "FNM,00x0,0,1,00", "FCI,00x0,0,01FFFFFFFFFFFFFF,00");
            new ThreadSendData(module).SendCommandGetSetting(module);
            string[] commands = Drain(module);

            Assert.Equal(new[] { "PPM,0011,01,01\r\n", "PPM,0012,01,01\r\n", "GST,0011\r\n", "GPM,0011,01\r\n" }, commands.Take(4));
            // The unit and resolution (GPM 22 and 04) must be known before presets and limits arrive.
            Assert.True(Array.IndexOf(commands, "GPM,0012,04\r\n") < Array.IndexOf(commands, "GPR,0011\r\n"));
            // The unit parameter 22 is requested for channel 1 only, not for channel 2.
            Assert.DoesNotContain("GPM,0012,22\r\n", commands);
            // The last request queued is GS4 for channel 2.
            Assert.Equal("GS4,0012\r\n", commands.Last());
        }

        [Fact]
        public void IdentifyRepliesCreateTheCountersAndFillTheirSettings()
        {
            ModuleIF module = NewModule();
            // FNM says two counters, and FCI "0102FF..." names them 01 and 02; FIV sets the
            // firmware version string as given.
            Reply(module, "FIV,00x0,0,V1.00EN,00", "FNM,00x0,0,2,00", "FCI,00x0,0,0102FFFFFFFFFFFF,00");
            Assert.Equal("V1.00EN", module.IFModuleF_Wver);
            Assert.Equal(new[] { "01", "02" }, module.ListEJCounter.Select(ej => ej.EJCounterID));

            // With unit 00 and resolution 02, the values get four decimals: GPR 100000 becomes
            // "1.0000" and GS4 -20000 becomes "-0.2000". GPM 08 = 01 sets Tolerance on both
            // channels of counter 02, and GST 00020010 gives Peakmode "02" and HOLD "01".
            Reply(module, "GPM,0021,0,22,00,00", "GPM,0021,0,04,02,00", "GPM,0021,0,08,01,00",
                "GPR,0021,0,+0000100000,00", "GS4,0021,0,-0000020000,00", "GST,0021,0,00020010,00", "PCL,0021,0,00");
            EJCounter counter = module.ListEJCounter[1];
            CH ch1 = counter.ListCH[0];
            Assert.Equal("1021", ch1.ID_IFEJForCH);
            Assert.Equal("02", counter.parameterEJ.Param_04_A);
            Assert.Equal(new[] { "01", "01" }, counter.ListCH.Select(ch => ch.Tolerance));
            Assert.Equal("1.0000", ch1.Preset);
            Assert.Equal("-0.2000", ch1.S4);
            Assert.Equal("02", ch1.Peakmode);
            Assert.Equal("01", ch1.HOLD);
        }

        [Fact]
        public void NewCounterIdsRenameOnlyTheirOwnUnitsCountersAndChannels()
        {
            ModuleIF first = NewModule();
            ModuleIF second = NewModule();
            second.IFModuleID = "2";
            // The first unit holds counters 01 and 11, and the second unit holds 01 and 04, so
            // both units start with a counter 01.
            Reply(first, "FNM,00x0,0,2,00", "FCI,00x0,0,0111FFFFFFFFFFFF,00",
                "GCT,0011,0,+2147483647,00", "GCT,0012,0,+2147483647,00", "GCT,0111,0,+2147483647,00", "GCT,0112,0,+2147483647,00");
            Reply(second, "FNM,00x0,0,2,00", "FCI,00x0,0,0104FFFFFFFFFFFF,00",
                "GCT,0011,0,+2147483647,00", "GCT,0012,0,+2147483647,00", "GCT,0041,0,+2147483647,00", "GCT,0042,0,+2147483647,00");
            List<CH> channels = first.ListEJCounter.Concat(second.ListEJCounter).SelectMany(ej => ej.ListCH).ToList();
            // The channels are placed in the shared static listChAndCHArithmetics for the rename,
            // and the finally block removes them again.
            channels.ForEach(MainScreenViewModel.listChAndCHArithmetics.Add);
            try
            {
                // A chain: 01 becomes 11 and 11 becomes 12, on the first unit only.
                Reply(first, "FCI,00x0,0,1112FFFFFFFFFFFF,00");

                Assert.Equal(new[] { "11", "12" }, first.ListEJCounter.Select(ej => ej.EJCounterID));
                // Only the first unit's channels change: 1011/1012 become 1111/1112, and 1111/1112
                // become 1121/1122. The second unit's 2011, 2012, 2041 and 2042 are untouched even
                // though it also has a counter 01.
                Assert.Equal(new[] { "1111", "1112", "1121", "1122", "2011", "2012", "2041", "2042" }, channels.Select(ch => ch.ID_IFEJForCH));
            }
            finally
            {
                channels.ForEach(ch => MainScreenViewModel.listChAndCHArithmetics.Remove(ch));
            }
        }

        [Theory]
        [InlineData("00", "01", "+0000123500", "1.235")]
        [InlineData("01", "00", "+0000125000", "0.0125")]
        public void PollReplySetsTheScaledCount(string unit, string resolution, string raw, string shown)
        {
            ModuleIF module = NewModule();
            Reply(module, "FNM,00x0,0,1,00", "FCI,00x0,0,01FFFFFFFFFFFFFF,00", "GPM,0011,0,22," + unit + ",00",
                "GPM,0011,0,04," + resolution + ",00", "GCT,0011,0," + raw + ",00");
            Assert.Equal(shown, module.ListEJCounter[0].ListCH[0].ValueCount);
        }

        [Fact]
        public void PollReplyWithErrorStatusKeepsTheCount()
        {
            ModuleIF module = IdentifiedModule();
            // The second reply has status 01 and value +2147483647. The count keeps the earlier
            // 1.235 and only ErrorDataC_8 is set.
            Reply(module, "GCT,0011,0,+0000123500,00", "GCT,0011,0,+2147483647,01");
            CH ch1 = module.ListEJCounter[0].ListCH[0];
            Assert.Equal("1.235", ch1.ValueCount);
            Assert.True(ch1.ErrorDataC_8);
        }

        [Fact]
        public void ReplySplitOverTwoReadsArrivesWhole()
        {
            string buffer = "GCT,0011,0,+00001";
            // With no line end in the buffer, no lines come out and the partial reply stays in the
            // buffer.
            Utility.HandleDataReceive(ref buffer, out string[] lines);
            Assert.Null(lines);

            buffer += "23500,00\r\nGCT,0012";
            // Complete lines are split off at "\r\n", and the unfinished tail "GCT,0012" stays in
            // the buffer for the next read.
            Utility.HandleDataReceive(ref buffer, out lines);
            Assert.Equal(new[] { "GCT,0011,0,+0000123500,00" }, lines);
            Assert.Equal("GCT,0012", buffer);

            buffer = "\r\nFNM,00x0,0,1,00\r\n";
            // A leading "\r\n" yields an empty first line, and a buffer that ends on "\r\n" is
            // left as "".
            Utility.HandleDataReceive(ref buffer, out lines);
            Assert.Equal(new[] { "", "FNM,00x0,0,1,00" }, lines);
            Assert.Equal("", buffer);
        }
    }
}
