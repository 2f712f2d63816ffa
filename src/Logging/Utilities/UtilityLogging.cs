/*
 * Constants and enums for the logging side: export file type, save method, tolerance check results
 * and tolerance step codes, plus a parser that turns signed or parenthesized text into a decimal.
 */
using System;

namespace SyveDex.Logging.Utilities
{
    public class UtilityLogging
    {
        public enum TypeFileExport
        {
            CSV,
            None
        }

        public enum TypeSaveMethod
        {
            AutoSave,
            SpecifyMeasurementCompleted
        }

        // Status Check Tolerance
        public const string CheckToleranceOK = "OK";

        public const string CheckToleranceNG = "NG";
        public const string CheckToleranceL1 = "L1";
        public const string CheckToleranceL2 = "L2";
        public const string CheckToleranceL3 = "L3";
        public const string CheckToleranceL4 = "L4";
        public const string CheckToleranceL5 = "L5";
        public const string CheckToleranceNGNegative = "-NG";
        public const string CheckToleranceNGPositive = "+NG";

        // status tolerance
        public const string ToleranceThreeSteps = "00";

        public const string ToleranceFiveSteps = "01";
        public const string NotTolerance = "02";

        /// <summary>
        /// Convert Decimal With - tolerance
        /// </summary>
        /// <param name="inputConvert"></param>
        /// <returns></returns>
        public static decimal ConvertStringNegativeToDecimal(string inputConvert)
        {
            // Parses with the current culture, since no format provider is passed. A leading sign
            // or surrounding parentheses mark a negative, so under a culture using ',' for
            // thousands and '.' for decimals, "(1,250.5)" and "-1250.5" both give -1250.5, and
            // surrounding spaces are allowed. Null throws ArgumentNullException and malformed text
            // throws FormatException; neither is caught here.
            return Decimal.Parse(inputConvert, System.Globalization.NumberStyles.AllowThousands |
                              System.Globalization.NumberStyles.AllowDecimalPoint |
                              System.Globalization.NumberStyles.AllowParentheses |
                              System.Globalization.NumberStyles.AllowLeadingSign |
                               System.Globalization.NumberStyles.AllowTrailingWhite |
                              System.Globalization.NumberStyles.AllowLeadingWhite);
        }
    }
}
