using SyveDex.Entities;
using SyveDex.Logging.command;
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
            Assert.Equal(expected, CaculationTolerance.Instance.EvaluationTolerance(Channel(tolerance, value)));
        }
    }
}
