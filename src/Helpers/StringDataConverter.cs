/*
 * Converts between user-entered number strings and the gauge values of the counter settings.
 * Strings are parsed with the current UI culture and rounded away from zero onto the step grid
 * chosen by a unit code and a resolution code. They are then formatted either with the step's
 * decimal places or as a signed ten-digit fixed-point string. RoundNumberFromString picks one of
 * three rounding routines, with its multiplier, maximum and step digit;
 * RoundNumberByUnitAndResolution chooses between two channels by GetRoundStepByUnitAndResolution
 * and formats the result with FormatNumberByRoundStep. The resolution and unit codes are the first
 * two characters of localized resource strings, so a key only matches when it begins with those
 * same characters.
 */
using SyveDex.Entities;
using SyveDex.Utilities;
using log4net;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace SyveDex.Helpers
{
    /// <summary>
    /// All members are static, and the only state is the logger and the four resolution codes read
    /// at first use, so the methods can be called in any order.
    /// </summary>
    public static class StringDataConverter
    {
        #region Constants, Variables, and Enumerations
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Gauge resolution
        /// <summary>
        /// Resource keys whose looked-up strings, cut to two characters, become the resolution
        /// codes compared throughout the class.
        /// </summary>
        public const string LINEAR_GAUGE_RESOLUSION_A1 = "059_CounterSettingDialog_14";
        public const string LINEAR_GAUGE_RESOLUSION_A2 = "060_CounterSettingDialog_14";
        public const string LINEAR_GAUGE_RESOLUSION_A3 = "061_CounterSettingDialog_14";
        public const string LINEAR_GAUGE_RESOLUSION_A4 = "062_CounterSettingDialog_14";

        public const string LINEAR_GAUGE_RESOLUSION_B1 = "064_CounterSettingDialog_16";
        public const string LINEAR_GAUGE_RESOLUSION_B2 = "065_CounterSettingDialog_16";
        public const string LINEAR_GAUGE_RESOLUSION_B3 = "066_CounterSettingDialog_16";
        public const string LINEAR_GAUGE_RESOLUSION_B4 = "067_CounterSettingDialog_16";
        #endregion

        /// <summary>
        /// Read once, when the class is first used. Each code is the first two characters of its
        /// resource string, so each string must have at least two. Codes 1 to 4 select the 5, 1,
        /// 0.5 and 0.1 entries of the mm and inch tables below.
        /// </summary>
        private static string resolutionValue1 = ResourceDictionaryHelper.GetResourceDictionyByKey(LINEAR_GAUGE_RESOLUSION_A1).Substring(0, 2);
        private static string resolutionValue2 = ResourceDictionaryHelper.GetResourceDictionyByKey(LINEAR_GAUGE_RESOLUSION_A2).Substring(0, 2);
        private static string resolutionValue3 = ResourceDictionaryHelper.GetResourceDictionyByKey(LINEAR_GAUGE_RESOLUSION_A3).Substring(0, 2);
        private static string resolutionValue4 = ResourceDictionaryHelper.GetResourceDictionyByKey(LINEAR_GAUGE_RESOLUSION_A4).Substring(0, 2);

        #region UNIT
        /// <summary>
        /// Resource keys for the unit codes; RoundNumberFromString reads them on every call and
        /// cuts them to two characters, like the resolution codes.
        /// </summary>
        public const string UNIT_MM = "122_CounterSettingDialog_47";
        public const string UNIT_INCH = "123_CounterSettingDialog_47";
        #endregion
        /// <summary>
        /// Digit count of the fixed-point string built by FormatNumberToStringForSettingChanel, not
        /// counting its sign.
        /// </summary>
        private const int SS_LENGTH = 10;
        #region Step
        /// <summary>
        /// Scale factors that turn a length into the fixed-point integer of
        /// FormatNumberToStringForSettingChanel: 10^5 per mm and 10^7 per inch, so 1.2345 mm
        /// becomes 123450.
        /// </summary>
        public const int MM_TOLERANCE_MUL = 100000;
        public const int INCH_TOLERANCE_MUL = 10000000;

        /// <summary>
        /// Each step equals its STEP_MUL divided by its MUL: 5/1000 = 0.005 and 1/10000 = 0.0001 in
        /// mm, 2/10000 = 0.0002 and 5/1000000 = 0.000005 in inch.
        /// </summary>
        public const double MM_5UM_STEP = 0.005;
        public const double MM_1UM_STEP = 0.001;
        public const double MM_0_5UM_STEP = 0.0005;
        public const double MM_0_1UM_STEP = 0.0001;

        /// <summary>
        /// Digit a step lands on within each scaled ten; 5 makes the Five routine round to
        /// multiples of five, and 1 marks a whole-unit step.
        /// </summary>
        public const double MM_5UM_STEP_MUL = 5.0;
        public const double MM_1UM_STEP_MUL = 1.0;
        public const double MM_0_5UM_STEP_MUL = 5.0;
        public const double MM_0_1UM_STEP_MUL = 1.0;

        /// <summary>
        /// Scale that makes one unit of the step grid a whole number: with MM_5UM_MUL, 1.2341 mm
        /// becomes 1234.1 before it is rounded up to 1235.
        /// </summary>
        public const double MM_5UM_MUL = 1000;
        public const double MM_1UM_MUL = 1000;
        public const double MM_0_5UM_MUL = 10000;
        public const double MM_0_1UM_MUL = 10000;

        /// <summary>
        /// Each maximum sits exactly one step below a round bound: 20000 - 0.005 = 19999.995, and
        /// 10000 - 0.0001 = 9999.9999.
        /// </summary>
        public const double MM_5UM_MAX = 19999.995;
        public const double MM_1UM_MAX = 19999.999;
        public const double MM_0_5UM_MAX = 9999.9995;
        public const double MM_0_1UM_MAX = 9999.9999;

        public const double IN_5UM_STEP = 0.0002;
        public const double IN_1UM_STEP = 0.00005;
        public const double IN_0_5UM_STEP = 0.00002;
        public const double IN_0_1UM_STEP = 0.000005;

        /// <summary>
        /// Inch steps are 2 or 5 scaled units; the Two routine rounds to even last digits, and the
        /// Five routine rounds to multiples of five.
        /// </summary>
        public const double IN_5UM_STEP_MUL_EQUAL_2 = 2.0;
        public const double IN_1UM_STEP_MUL = 5.0;
        public const double IN_0_5UM_STEP_MUL_EQUAL_2 = 2.0;
        public const double IN_0_1UM_STEP_MUL = 5.0;

        public const double IN_5UM_MUL = 10000;
        public const double IN_1UM_MUL = 100000;
        public const double IN_0_5UM_MUL = 100000;
        public const double IN_0_1UM_MUL = 1000000;

        /// <summary>
        /// Also one step below a round bound: 200 - 0.0002 = 199.9998, and 100 - 0.000005 =
        /// 99.999995.
        /// </summary>
        public const double IN_5UM_MAX = 199.9998;
        public const double IN_1UM_MAX = 199.99995;
        public const double IN_0_5UM_MAX = 199.99998;
        public const double IN_0_1UM_MAX = 99.999995;


        /// <summary>
        /// Even last digits the Two routine can land on, besides 2 and the next ten.
        /// </summary>
        public const double IN_STEP_EQUAL_4 = 4.0;
        public const double IN_STEP_EQUAL_6 = 6.0;
        public const double IN_STEP_EQUAL_8 = 8.0;

        /// <summary>
        /// Clamp range for preset values. It replaces the plus-or-minus maximum when a routine gets
        /// isPreset, and it is also used by ValidatePresetMaxMinValue; the range is not symmetric
        /// around zero.
        /// </summary>
        public const double PRESET_MAX = 1999999800.0;
        public const double PRESET_MIN = -999999950.0;

        #endregion
        
        #endregion

        public static decimal ToDecimal(this string strNumber)
        {
            // Parsing follows the separators of the current UI culture, not the formatting
            // culture; under a UI culture with a comma decimal separator, "1,5" reads as 1.5.
            var cultureInfo = new CultureInfo(Thread.CurrentThread.CurrentUICulture.Name);
            try
            {
                // Convert.ToDecimal returns 0 for a null string; malformed or out-of-range text
                // throws and is caught below.
                return Convert.ToDecimal(strNumber, cultureInfo);
            }
            catch (Exception ex)
            {
                _logger.Error("Input invalid " + ex.Message);
                // A failed parse reads as 0, so callers cannot tell bad text from a real zero.
                return 0;
            }
        }
        /// <summary>
        /// Convert String to Decimal. Throw exception.
        /// </summary>
        /// <param name="strNumber"></param>
        /// <returns></returns>
        public static decimal ToDecimal2(this string strNumber)
        {
            // Same parse as ToDecimal, but the exception is logged and rethrown, so the caller
            // must handle bad input.
            var cultureInfo = new CultureInfo(Thread.CurrentThread.CurrentUICulture.Name);
            try
            {
                return Convert.ToDecimal(strNumber, cultureInfo);
            }
            catch (Exception ex)
            {
                _logger.Error("Input invalid " + ex.Message);
                throw;
            }
        }
        
        /// <summary>
        /// Returns the default for null, empty or whitespace-containing input, and 0 for anything
        /// else; it never parses a number.
        /// </summary>
        public static decimal ConvertMultiSpaceToNumber(string inputString, decimal defaultValue)
        {
            var regex = new Regex(@"\s{1,}"); // Space 1 or many
            if (string.IsNullOrEmpty(inputString)) return defaultValue;

            // Whitespace anywhere counts: "1 2" and "  " both give the default, while "12" gives
            // 0.
            if (regex.IsMatch(inputString))
            {
                return defaultValue;
            }
            return 0;
        }

        /// <summary>
        /// Gives null rather than 0 on a failed parse, which lets the rounding routines return
        /// early; a null string still converts to 0.
        /// </summary>
        public static double? ToDouble(this string strNumber)
        {
            var cultureInfo = new CultureInfo(Thread.CurrentThread.CurrentUICulture.Name);
            try
            {
                return Convert.ToDouble(strNumber, cultureInfo);
            }
            catch (Exception ex)
            {
                _logger.Error("Input invalid " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Làm tròn số theo bước tròn của gauge A - Lấy phần dư
        /// </summary>
        /// <returns></returns>
        public static string RoundNumberFromString(string strInput, string resolutionKey,  string unitKey, bool isLimited = true, bool isPreset = false)
        {
            // Rounds the text up in magnitude to the grid of the given unit and resolution, and
            // returns it as culture-formatted text. With isLimited it clamps to plus or minus the
            // table maximum, and with isPreset to the preset range.
            var result = "";
            if (!string.IsNullOrEmpty(resolutionKey))
            {
                // Keys are cut to their first two characters, so a non-empty key must be at least
                // two long; a longer setting string matches as long as it starts with the code.
                resolutionKey = resolutionKey.Substring(0, 2);
            }
            if (!string.IsNullOrEmpty(unitKey))
            {
                unitKey = unitKey.Substring(0, 2);
            }
            // Anything other than "00" or "01", including a null or empty key, is treated as "00".
            if (unitKey != "00" && unitKey != "01" )
            {
                unitKey = "00";
            }
            // A null input gives an empty string, and so does a resolution code that matches none
            // of the four.
            if (strInput != null)
            {
                strInput = strInput.Trim();
                var unitValue1 = "";
                var unitValue2 = "";
                // unitKey can only be "00" or "01" here, so a branch is taken only when a resource
                // code equals one of those.
                unitValue1 = ResourceDictionaryHelper.GetResourceDictionyByKey(UNIT_MM).Substring(0, 2);
                unitValue2 = ResourceDictionaryHelper.GetResourceDictionyByKey(UNIT_INCH).Substring(0, 2);
                if (unitKey == unitValue1) // mm
                {
                    // In mm, codes 1 and 3 round to multiples of five (scales 1000 and 10000), and
                    // codes 2 and 4 round to whole units.
                    if (resolutionKey == resolutionValue1)
                    {
                        result = RoundDoubleForStepEqual_Five(strInput, MM_5UM_MUL, MM_5UM_MAX, MM_5UM_STEP_MUL, isLimited, isPreset).ToString();
                    }
                    else if (resolutionKey == resolutionValue2)
                    {
                        result = RoundDoubleForStepEqual_One(strInput, MM_1UM_MUL, MM_1UM_MAX, MM_1UM_STEP_MUL, isLimited, isPreset).ToString();
                    }
                    else if (resolutionKey == resolutionValue3)
                    {
                        result = RoundDoubleForStepEqual_Five(strInput, MM_0_5UM_MUL, MM_0_5UM_MAX, MM_0_5UM_STEP_MUL, isLimited, isPreset).ToString();
                    }
                    else if (resolutionKey == resolutionValue4)
                    {
                        result = RoundDoubleForStepEqual_One(strInput, MM_0_1UM_MUL, MM_0_1UM_MAX, MM_0_1UM_STEP_MUL, isLimited, isPreset).ToString();
                    }
                }
                else if (unitKey == unitValue2) //inch
                {
                    // In inch, codes 1 and 3 round to even digits (scales 10000 and 100000), and
                    // codes 2 and 4 round to multiples of five (scales 100000 and 1000000).
                    if (resolutionKey == resolutionValue1)
                    {
                        result = RoundDoubleForStepEqual_Two(strInput, IN_5UM_MUL, IN_5UM_MAX, IN_5UM_STEP_MUL_EQUAL_2, isLimited, isPreset).ToString();
                    }
                    else if (resolutionKey == resolutionValue2)
                    {
                        result = RoundDoubleForStepEqual_Five(strInput, IN_1UM_MUL, IN_1UM_MAX, IN_1UM_STEP_MUL, isLimited, isPreset).ToString();
                    }
                    else if (resolutionKey == resolutionValue3)
                    {
                        result = RoundDoubleForStepEqual_Two(strInput, IN_0_5UM_MUL, IN_0_5UM_MAX, IN_0_5UM_STEP_MUL_EQUAL_2, isLimited, isPreset).ToString();
                    }
                    else if (resolutionKey == resolutionValue4)
                    {
                        result = RoundDoubleForStepEqual_Five(strInput, IN_0_1UM_MUL, IN_0_1UM_MAX, IN_0_1UM_STEP_MUL, isLimited, isPreset).ToString();
                    }
                }
            }
            // The result comes from double.ToString in the current culture with no fixed decimals;
            // RoundNumberByUnitAndResolution pads it afterwards.
            return result.ToString();
        }

        #region Round Number
        /// <summary>
        /// Rounds the magnitude of the scaled value up to the next even last digit, so a scaled
        /// 1233 becomes 1234, 1234.5 becomes 1236, and 1239 becomes 1240.
        /// </summary>
        private static double RoundDoubleForStepEqual_Two(string strInput, double mul, double max, double stepMul = 0, bool isLimited = true, bool isPreset = false)
        {
            var isNegativeNumber = false;
            // Unparseable input returns 0 rather than an error.
            var tmp = strInput.ToDouble();
            if (tmp is null)
            {
                return 0;
            }
            // Clamped values are returned as they are, without rounding; each table maximum
            // already lies on its own grid.
            if (isPreset == true)
            {
                if (tmp > PRESET_MAX)
                {
                    return PRESET_MAX;
                }
                if (tmp < PRESET_MIN)
                {
                    return PRESET_MIN;
                }
            }
            else
            {
                // With isLimited and isPreset both false, no clamp applies at all.
                if (isLimited == true)
                {
                    if (tmp > max)
                    {
                        return max;
                    }
                    if (tmp < (max * -1))
                    {
                        return (max * -1);
                    }
                }
            }
            
            // Chuyen sang so duong
            if (tmp < 0)
            {
                // Rounding works on the magnitude and the sign is restored at the end, so values
                // move away from zero: a scaled -1234.1 becomes -1236.
                tmp = -1 * tmp;
                isNegativeNumber = true;
            }

            var result = tmp * mul;
            // Re-parses the product from its default string form, so the digit split below works
            // on the value as printed rather than on the full binary product.
            result = Double.Parse(result.ToString());
            double integerPart = Math.Floor((double)result); //value before floating point
            double fractionPart = (double)result - integerPart; //value after floating point
            var integerPartOverTen = integerPart / 10;
            // lastDigitRaw is the units digit of integerPart; 1234 becomes 123.4 and then about 4.
            // higherDigitsRaw is already whole, so it keeps its value.
            var lastDigitRaw = (integerPartOverTen - Math.Floor(integerPartOverTen)) * 10;
            var higherDigitsRaw = Math.Floor(integerPartOverTen);
            var lastDigit = Math.Ceiling(lastDigitRaw);
            var higherDigits = Math.Ceiling(higherDigitsRaw);
            // Division by ten leaves binary noise, so the digit is snapped to the nearest whole
            // number; a raw 3.9999999 becomes 4.
            if (lastDigitRaw - Math.Floor(lastDigitRaw) >= 0.5)
            {
                lastDigit = Math.Ceiling(lastDigitRaw);
            }
            else
            {
                lastDigit = Math.Floor(lastDigitRaw);
            }

            if (higherDigitsRaw - Math.Floor(higherDigitsRaw) >= 0.5)
            {
                higherDigits = Math.Ceiling(higherDigitsRaw);
            }
            else
            {
                higherDigits = Math.Floor(higherDigitsRaw);
            }
            // Digits 3 to 8 move up to the next even digit. An even digit with a remainder moves
            // on by two, so 1234 stays 1234 but 1234.5 becomes 1236.
            if (lastDigit > IN_5UM_STEP_MUL_EQUAL_2)
            {
                if (lastDigit <= IN_STEP_EQUAL_4)
                {
                    if (lastDigit < IN_STEP_EQUAL_4)
                    {
                        integerPart = (higherDigits * 10) + IN_STEP_EQUAL_4;
                    }
                    else if (fractionPart <= 0)
                    {
                        integerPart = (higherDigits * 10) + IN_STEP_EQUAL_4;
                    }
                    else
                    {
                        integerPart = (higherDigits * 10) + IN_STEP_EQUAL_6;
                    }
                    tmp = integerPart / mul;
                }
                else if (lastDigit <= IN_STEP_EQUAL_6)
                {
                    if (lastDigit < IN_STEP_EQUAL_6)
                    {
                        integerPart = (higherDigits * 10) + IN_STEP_EQUAL_6;
                    }
                    else if (fractionPart <= 0)
                    {
                        integerPart = (higherDigits * 10) + IN_STEP_EQUAL_6;
                    }
                    else
                    {
                        integerPart = (higherDigits * 10) + IN_STEP_EQUAL_8;
                    }
                    tmp = integerPart / mul;
                }
                else if (lastDigit <= IN_STEP_EQUAL_8)
                {
                    if (lastDigit < IN_STEP_EQUAL_8)
                    {
                        integerPart = (higherDigits * 10) + IN_STEP_EQUAL_8;
                    }
                    else if (fractionPart <= 0)
                    {
                        integerPart = (higherDigits * 10) + IN_STEP_EQUAL_8;
                    }
                    else
                    {
                        // An 8 with a remainder moves to the next ten: 1238.5 becomes 1240.
                        integerPart = (higherDigits + 1) * 10;
                    }
                    tmp = integerPart / mul;
                }
                else
                {
                    // A 9 always moves to the next ten.
                    result = (higherDigits + 1) * 10;
                    tmp = result / mul;
                }
            }
            else if (lastDigit < IN_5UM_STEP_MUL_EQUAL_2)
            {
                // Digits 0 and 1 with any remainder move up to 2, so 1231 becomes 1232, while an
                // exact 1230 stays.
                if (lastDigit > 0 || fractionPart > 0)
                {
                    integerPart = (higherDigits * 10) + IN_5UM_STEP_MUL_EQUAL_2;
                    tmp = integerPart / mul;
                }
                else
                {
                    integerPart = higherDigits * 10;
                    tmp = integerPart / mul;
                }
            }
            else if (lastDigit == IN_5UM_STEP_MUL_EQUAL_2)
            {
                // On a 2, a fractional remainder moves up to 4, while an exact 1232 stays.
                if (fractionPart > 0)
                {
                    integerPart = (higherDigits * 10) + IN_STEP_EQUAL_4;
                    tmp = integerPart / mul;
                }
                else
                {
                    integerPart = (higherDigits * 10) + IN_5UM_STEP_MUL_EQUAL_2;
                    tmp = integerPart / mul;
                }
            }
            if (isNegativeNumber)
            {
                tmp = -1 * tmp;
            }
            return (double)tmp;
        }
        /// <summary>
        /// Rounds the magnitude of the scaled value up to the next whole unit, with the same
        /// clamping and sign handling as the other two routines.
        /// </summary>
        private static double RoundDoubleForStepEqual_One(string strInput, double mul, double max, double stepMul = 0, bool isLimited = true, bool isPreset = false)
        {
            var isNegativeNumber = false;
            var tmp = strInput.ToDouble();
            if (tmp is null)
            {
                return 0;
            }
            if (isPreset == true)
            {
                if (tmp > PRESET_MAX)
                {
                    return PRESET_MAX;
                }
                if (tmp < PRESET_MIN)
                {
                    return PRESET_MIN;
                }
            }
            else
            {
                if (isLimited == true)
                {
                    if (tmp > max)
                    {
                        return max;
                    }
                    if (tmp < (max * -1))
                    {
                        return (max * -1);
                    }
                }
            }

            // Chuyen sang so duong
            if (tmp < 0)
            {
                tmp = -1 * tmp;
                isNegativeNumber = true;
            }

            var result = tmp * mul;
            result = Double.Parse(result.ToString());
            double integerPart = Math.Floor((double)result); //value before floating point
            // Any fraction of a unit, however small, moves up one unit: 1234.5 becomes 1235, while
            // 1234.0 stays.
            if (((double)result - integerPart) * 10 > 0)
            {
                integerPart = integerPart + 1;
                tmp = integerPart / mul;
            }
            else
            {
                tmp = integerPart / mul;
            }
            if (isNegativeNumber)
            {
                tmp = tmp * -1;
            }
            return (double)tmp;
        }
        /// <summary>
        /// Rounds the magnitude of the scaled value up to the next multiple of stepMul within each
        /// ten; every caller passes 5, so 1234.1 becomes 1235 and 1236 becomes 1240.
        /// </summary>
        private static double RoundDoubleForStepEqual_Five(string strInput, double mul, double max, double stepMul = 0, bool isLimited = true, bool isPreset = false)
        {
            var isNegativeNumber = false;
            var tmp = strInput.ToDouble();
            if (tmp is null)
            {
                return 0;
            }
            if(isPreset == true)
            {
                if (tmp > PRESET_MAX)
                {
                    return PRESET_MAX;
                }
                if (tmp < PRESET_MIN)
                {
                    return PRESET_MIN;
                }
            }
            else
            {
                if (isLimited == true)
                {
                    if (tmp > max)
                    {
                        return max;
                    }
                    if (tmp < (max * -1))
                    {
                        return (max * -1);
                    }
                }
            }
            
            // Chuyen sang so duong
            if (tmp < 0)
            {
                tmp = -1 * tmp;
                isNegativeNumber = true;
            }

            var result = tmp * mul;
            result = Double.Parse(result.ToString());
            double integerPart = Math.Floor((double)result); //value before floating point
            double fractionPart = (double)result - integerPart; //value after floating point
            var integerPartOverTen = integerPart / 10;
            var lastDigitRaw = (integerPartOverTen - Math.Floor(integerPartOverTen)) * 10;
            var higherDigitsRaw = Math.Floor(integerPartOverTen);
            var lastDigit = Math.Ceiling(lastDigitRaw);
            var higherDigits = Math.Ceiling(higherDigitsRaw);
            if (lastDigitRaw - Math.Floor(lastDigitRaw) >= 0.5)
            {
                lastDigit = Math.Ceiling(lastDigitRaw);
            }
            else
            {
                lastDigit = Math.Floor(lastDigitRaw);
            }
            if (higherDigitsRaw - Math.Floor(higherDigitsRaw) >= 0.5)
            {
                higherDigits = Math.Ceiling(higherDigitsRaw);
            }
            else
            {
                higherDigits = Math.Floor(higherDigitsRaw);
            }
            // Digits above the step digit move to the next ten: 1236 becomes 1240.
            if (lastDigit > stepMul)
            {
                result = (higherDigits + 1) * 10;
                tmp = result / mul;
            }
            else if (lastDigit < stepMul)
            {
                // Digits below the step digit with any remainder move up to it; an exact ten such
                // as 1230 stays.
                if (lastDigit > 0 || fractionPart > 0)
                {
                    integerPart = (higherDigits * 10) + stepMul;
                    tmp = integerPart / mul;
                }
                else
                {
                    integerPart = higherDigits * 10;
                    tmp = integerPart / mul;
                }
            }
            else if (lastDigit == stepMul)
            {
                // On the step digit, a fractional remainder moves to the next ten, while an exact
                // 1235 stays.
                if(fractionPart > 0)
                {
                    result = (higherDigits + 1) * 10;
                    tmp = (result / mul);
                }
                else
                {
                    integerPart = (higherDigits * 10) + 5;
                    tmp = integerPart / mul;
                }
            }
            if (isNegativeNumber)
            {
                tmp = tmp * -1;
            }
            return (double)tmp;
        }
        #endregion
        /// <summary>
        /// Format 10 so
        /// </summary>
        /// <param name="chanelParam"></param>
        /// <returns></returns>
        public static string FormatNumberToStringForSettingChanel(double chanelParam, string unit)
        {
            // unit must already be the two-character code: "01" scales as inch, and any other
            // value, null included, scales as mm.
            var isNegativeNumber = false;
            var result = "";
            if (unit == "01") // INCH
            {
                chanelParam = chanelParam * INCH_TOLERANCE_MUL; //0.0001 * 10000000 = 1000
            }
            else // 00 MM   
            {
                chanelParam = chanelParam * MM_TOLERANCE_MUL; //0.0001 * 100000 = 10
            }

            // Rounded to the nearest unit: the product is not exact in binary (0.29 * 100000 is
            // 28999.999...), so cutting it off would lose one unit.
            var tmp = (int)(Math.Round(chanelParam, MidpointRounding.AwayFromZero));
            // The sign is split off so that padding applies to the digits only: -0.5 mm gives
            // 50000, which is written as "-0000050000".
            if (tmp < 0)
            {
                isNegativeNumber = true;
                tmp = tmp * -1;
            }
            result = tmp.ToString();
            // An int has at most ten digits, so this branch leaves a ten-digit result as it is;
            // shorter results are left-padded with zeros.
            if (result.Length >= SS_LENGTH)
            {
                result = result.Substring(0, SS_LENGTH);
            }
            else
            {
                int valueCountPad = SS_LENGTH - result.Length;
                if (valueCountPad > 0)
                {
                    for (int i = 0; i < valueCountPad; i++)
                    {
                        result = "0" + result;
                    }
                }
            }
            if (isNegativeNumber)
            {
                result = "-" + result;
            }
            else
            {
                // Zero and positive values get an explicit "+": 1.2345 mm gives "+0000123450", and
                // 0 gives "+0000000000".
                result = "+" + result;
            }
            return result;
        }

        /// <summary>
        /// Parses the text as a plain double and hands it to FormatNumberToStringForSettingChanel,
        /// with the unit cut to its two-character code.
        /// </summary>
        public static string GetStringFromDouble(string strInput, string unit)
        {
            var value = 0.0000;
            if (!string.IsNullOrEmpty(unit))
            {
                unit = unit.Substring(0, 2);
            }
            else
            {
                // Without a unit, the result is "0" rather than a padded string.
                return "0";
            }
            if (strInput != null)
            {
                strInput = strInput.Trim();
                // double.Parse uses the current culture and throws on malformed text; a null input
                // leaves the value at 0 and gives "+0000000000".
                value = double.Parse(strInput);
            }

            return FormatNumberToStringForSettingChanel(value, unit);
        }

        /// <summary>
        /// Lists every start index of value in str, in ascending order; an empty value throws.
        /// </summary>
        public static List<int> AllIndexesOf(this string str, string value)
        {
            if (String.IsNullOrEmpty(value))
                throw new ArgumentException("the string to find may not be empty", "value");
            List<int> indexes = new List<int>();
            // The search resumes after each match, so matches do not overlap: "aaaa" searched for
            // "aa" gives 0 and 2.
            for (int index = 0; ; index += value.Length)
            {
                index = str.IndexOf(value, index);
                if (index == -1)
                    return indexes;
                indexes.Add(index);
            }
        }
        /// <summary>
        /// Round number before calculation
        /// </summary>
        /// <param name="value"></param>
        /// <param name="ch1"></param>
        /// <param name="ch2"></param>
        /// <returns></returns>
        public static string RoundNumberByUnitAndResolution(string value, CH ch1, CH ch2, bool isPreset = false)
        {
            // Takes "Error" or unparseable text back as "Error", and returns an empty string when
            // either channel is null. Otherwise the value is rounded on the coarser channel's grid
            // and shown with that step's decimals.
            if (value != "Error")
            {
                var valueDouble = 0.0;
                // This check parses with the current culture, while the rounding routines parse
                // with the current UI culture.
                if (double.TryParse(value, out valueDouble))
                {
                    if (ch1 == null || ch2 == null)
                    {
                        return string.Empty;
                    }

                    double chValue1;
                    double.TryParse(ch1.ValueCount, out chValue1);

                    double chValue2;
                    double.TryParse(ch2.ValueCount, out chValue2);

                    double ch1RoundStep = StringDataConverter.GetRoundStepByUnitAndResolution(ch1.Unit, ch1.GaugeResolution);
                    double ch2RoundStep = StringDataConverter.GetRoundStepByUnitAndResolution(ch2.Unit, ch2.GaugeResolution);
                    // The coarser step wins, and ties go to ch1: with steps 0.005 and 0.001,
                    // 1.2341 is rounded to "1.235". isLimited is false, so only the preset clamp
                    // can apply.
                    if (ch1RoundStep >= ch2RoundStep)
                    {
                        var roundedValue = StringDataConverter.RoundNumberFromString(value, ch1.GaugeResolution, ch1.Unit, false, isPreset);
                        // format number by step
                        roundedValue = FormatNumberByRoundStep(ch1RoundStep, roundedValue);
                        return roundedValue;
                    }
                    else
                    {
                        var roundedValue = StringDataConverter.RoundNumberFromString(value, ch2.GaugeResolution, ch2.Unit, false, isPreset);
                        // format number by step
                        roundedValue = FormatNumberByRoundStep(ch2RoundStep, roundedValue);

                        return roundedValue;
                    }
                }
                else
                {
                    return "Error";
                }
            }
            else
            {
                return "Error";
            }
        }
        /// <summary>
        /// Maps a unit code and a resolution code to the step size in display units, matching the
        /// grids used by RoundNumberFromString.
        /// </summary>
        public static double GetRoundStepByUnitAndResolution(string unit, string resolution)
        {
            // The unit is compared whole, not cut to two characters; "00" and "99" count as mm,
            // and every other value, null included, counts as inch.
            if (unit == "00" || unit == "99")//"mm"
            {
                if (resolution == resolutionValue1)
                {
                    return StringDataConverter.MM_5UM_STEP;
                }
                else if (resolution == resolutionValue2)
                {
                    return StringDataConverter.MM_1UM_STEP;
                }
                else if (resolution == resolutionValue3)
                {
                    return StringDataConverter.MM_0_5UM_STEP;
                }
                else if (resolution == resolutionValue4)
                {
                    return StringDataConverter.MM_0_1UM_STEP;
                }
            }
            else //"inch"
            {
                if (resolution == resolutionValue1)
                {
                    return StringDataConverter.IN_5UM_STEP;
                }
                else if (resolution == resolutionValue2)
                {
                    return StringDataConverter.IN_1UM_STEP;
                }
                else if (resolution == resolutionValue3)
                {
                    return StringDataConverter.IN_0_5UM_STEP;
                }
                else if (resolution == resolutionValue4)
                {
                    return StringDataConverter.IN_0_1UM_STEP;
                }
            }
            // An unmatched resolution falls back to the 0.005 mm step, whatever the unit.
            return StringDataConverter.MM_5UM_STEP;
        }
        /// <summary>
        /// Clamps a preset text to the preset range and returns it as decimal text; empty,
        /// unparseable or failing input gives an empty string.
        /// </summary>
        public static string ValidatePresetMaxMinValue(string preset)
        {
            try
            {
                if (String.IsNullOrEmpty(preset))
                {
                    return string.Empty;
                }
                var presetDouble = 0.0;
                if (double.TryParse(preset, out presetDouble))
                {
                    if (presetDouble > StringDataConverter.PRESET_MAX)
                    {
                        presetDouble = StringDataConverter.PRESET_MAX;
                    }
                    if (presetDouble < StringDataConverter.PRESET_MIN)
                    {
                        presetDouble = StringDataConverter.PRESET_MIN;
                    }
                    // The clamped value is printed through decimal, so "2000000000" becomes
                    // "1999999800".
                    return Convert.ToDecimal(presetDouble).ToString();
                }
                else
                {
                    // Unparseable text shows the message for the key "InvalidPreset" and gives an
                    // empty string, which callers cannot tell apart from empty input.
                    MessageBoxView.DisplayMessageBoxOfKey("InvalidPreset", "", false);
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("ValidatePresetMaxMinValue: " + ex.Message);
                return string.Empty;
            }
           
        }
        /// <summary>
        /// Dinh dang so theo kieu lam tron
        /// </summary>
        /// <param name="stepRound"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string FormatNumberByRoundStep(double stepRound, string value)
        {
            // Builds a format with as many decimals as the step has: 0.005 gives "{0:0.000}", so a
            // value of 1.24 prints as "1.240".
            string format = "{0:0.";

            // Going through decimal with NumberStyles.Float turns exponent text such as 5E-06 for
            // 0.000005 into "0.000005", giving six decimals.
            decimal decValue = decimal.Parse(stepRound.ToString(), System.Globalization.NumberStyles.Float);
            var length = decValue.ToString().Length;
            var doubleValue = 0.0;
            // An unparseable value formats as zero.
            double.TryParse(value, out doubleValue);

            // This relies on the step text starting with a zero and a one-character separator,
            // which holds for every step constant here.
            length -= 2; //Remove 0.

            for (int i = 0; i < length; i++)
            {
                format += "0";
            }
            format += "}";

            return String.Format(format, doubleValue);
        }
    }
}
