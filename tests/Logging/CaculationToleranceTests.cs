/*
 * Checks CaculationTolerance's judgements of a value against the limits that Channel sets: S1
 * -1.000, S2 -0.500, S3 0.500, S4 1.000. Tolerance "00" judges OK or NG against the outer limits
 * S1 and S4, and "01" grades a value into five steps L1 to L5. A block of channels is NG as soon
 * as one channel is NG, and an empty block is OK.
 */
using SyveDex.Entities;
using SyveDex.Logging.command;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;

namespace SyveDex.Tests.Logging
{
    public class CaculationToleranceTests
    {
        private static CH Channel(string tolerance, string value)
        {
            return new CH { Tolerance = tolerance, ValueCount = value, S1 = "-1.000", S2 = "-0.500", S3 = "0.500", S4 = "1.000" };
        }

        [Theory]
        [InlineData("00", "0.999", "OK")]
        [InlineData("00", "1.001", "NG")]
        [InlineData("01", "-1.000", "OK")]
        [InlineData("01", "-1.001", "NG")]
        public void EvaluationToleranceJudgesAgainstTheLimits(string tolerance, string value, string expected)
        {
            // A value equal to a limit passes: -1.000 at S1 is OK, and only -1.001 is NG.
            Assert.Equal(expected, CaculationTolerance.Instance.EvaluationTolerance(Channel(tolerance, value)));
        }

        [Theory]
        [InlineData("00", "-1.001", "-NG")]
        [InlineData("00", "1.000", "OK")]
        [InlineData("00", "1.001", "+NG")]
        [InlineData("01", "-1.001", "L1")]
        [InlineData("01", "-1.000", "L2")]
        [InlineData("01", "-0.500", "L3")]
        [InlineData("01", "0.500", "L3")]
        [InlineData("01", "0.501", "L4")]
        [InlineData("01", "1.000", "L4")]
        [InlineData("01", "1.001", "L5")]
        [InlineData("01", "Error", "NG")]
        [InlineData("02", "9.999", "OK")]
        public void GradesAreThreeOrFiveSteps(string tolerance, string value, string expected)
        {
            // The value judged is the argument and not the channel's ValueCount, which is "0"
            // here. A value equal to a limit falls on the inner side: -1.000 gives L2, ±0.500 give
            // L3 and 1.000 gives L4. A non-number gives NG, and "00" gives the signed -NG or +NG.
            Assert.Equal(expected, CaculationTolerance.Instance.EvaluationToleranceL1L5(Channel(tolerance, "0"), value));
        }

        [Theory]
        [InlineData("OK")]
        [InlineData("OK", "0.100", "0.900")]
        [InlineData("NG", "0.100", "1.100", "0.200")]
        public void ABlockIsNgWhenOneOfItsChannelsIs(string expected, params string[] values)
        {
            // With no values, the block is empty and is judged OK.
            ObservableCollection<CH> block = new ObservableCollection<CH>(values.Select(v => Channel("00", v)));
            Assert.Equal(expected, CaculationTolerance.Instance.EvaluationTolerance(block));
        }
    }
}
