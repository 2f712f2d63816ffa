/*
 * Checks how Utility.CaculationValueCHArithmetic fills a computed channel's ValueCount from source
 * channels that it finds on units in ThreadCheckUSB's connected-unit list. Caculate builds one
 * unit with two counters and adds it to that shared static list for a single call. It then removes
 * the unit in a finally block, so the unit never stays behind for other tests that read the list.
 * The cases expect "Error", "No CH" for a channel with no sources, and the preset when the gap is
 * not a number.
 */
using SyveDex.Entities;
using SyveDex.Services;
using SyveDex.Utilities;
using System.Collections.Generic;
using Xunit;

namespace SyveDex.Tests.ComputedChannels
{
    /// <summary>
    /// A computed channel's value from two channels of a connected unit. Values that reach the
    /// rounding (StringDataConverter) cannot be checked under Mono.
    /// </summary>
    public class CaculationValueCHArithmeticTests
    {
        /// <summary>
        /// Connects a unit whose counter 01 has channel 1011 (unit mm, 1.000) and channel 1012
        /// (the given unit and value), computes the channel and disconnects the unit again.
        /// </summary>
        private static string Caculate(string operation, string unit2, string value2, List<string> sources, string preset = null, string gap = null)
        {
            var ej1 = new EJCounter { EJCounterID = "01" };
            ej1.parameterEJ.Param_22 = "00";
            ej1.ListCH[0].ID_IFEJForCH = "1011";
            ej1.ListCH[0].ValueCount = "1.000";
            ej1.ListCH[1].ID_IFEJForCH = "1012";
            ej1.ListCH[1].ValueCount = value2;
            // Only counter 02 takes the unit under test (Param_22 = unit2), and counter 01 is
            // fixed at "00". So a source list that names 1021 mixes units whenever unit2 is not
            // "00".
            var ej2 = new EJCounter { EJCounterID = "02" };
            ej2.parameterEJ.Param_22 = unit2;
            ej2.ListCH[0].ID_IFEJForCH = "1021";
            ej2.ListCH[0].ValueCount = value2;
            var unit = new ModuleIF { ListEJCounter = new List<EJCounter> { ej1, ej2 } };
            var chArithmetic = new CHArithmetic { ID_IFEJForCH = "CA01", CaculationCH = operation, ID_IFEJForCH_List = sources, Preset = preset, Gap = gap };
            // The list is static and shared, so the unit has to be added before the call and taken
            // out in finally even if the calculation throws.
            ThreadCheckUSB.GetlistModuleIFConnect().Add(unit);
            try
            {
                Utility.CaculationValueCHArithmetic(chArithmetic);
            }
            finally
            {
                ThreadCheckUSB.GetlistModuleIFConnect().Remove(unit);
            }
            // The result is read from the CHArithmetic object itself, so it is still there after
            // the unit has left the list.
            return chArithmetic.ValueCount;
        }

        /// <summary>
        /// Traced cases: Add of 1011 and 1021 mixes unit "00" with "01"; 1031 names no channel on
        /// the unit; Divide uses 1012 valued 0.000; Sub uses 1012 valued "No CH", which is not a
        /// number.
        /// </summary>
        [Theory]
        [InlineData("Add", "01", "1021", "2.000")]
        [InlineData("Add", "00", "1031", "2.000")]
        [InlineData("Divide", "00", "1012", "0.000")]
        [InlineData("Sub", "00", "1012", "No CH")]
        public void ValueIsErrorForMixedUnitsAMissingSourceANonNumberOrADivisionByZero(string operation, string unit2, string source2, string value2)
        {
            Assert.Equal("Error", Caculate(operation, unit2, value2, new List<string> { "1011", source2 }));
        }

        [Fact]
        public void ChannelWithoutSourcesShowsNoCH()
        {
            // The source list is null here, not an empty list.
            Assert.Equal("No CH", Caculate("Add", "00", "2.000", null));
        }

        [Fact]
        public void PresetIsShownWhenTheGapIsNotANumber()
        {
            // With preset "5.000" and gap "x", the result is the preset and not the 1.000 + 2.000
            // sum of the sources.
            Assert.Equal("5.000", Caculate("Add", "00", "2.000", new List<string> { "1011", "1012" }, "5.000", "x"));
        }
    }
}
