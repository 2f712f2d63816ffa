/*
 * Accepts text that is empty or parses as a whole number of at least 1. Empty input passes. Zero,
 * negatives, decimals such as "1.5", non-numeric text and values beyond the int range all fail
 * with an empty message.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace SyveDex.Helpers
{
    public class NaturalNumberValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                if (value == null || String.IsNullOrEmpty(value.ToString()))
                {
                    return new ValidationResult(true, "");
                }
                // Convert.ToInt32 throws on text that is not an integer or that overflows int. The
                // catch below turns that into a failure, so "abc" and "0" are both rejected and
                // "5" passes.
                if (Convert.ToInt32(value.ToString()) < 1)
                {
                    return new ValidationResult(false, "");
                }
            }
            catch (Exception)
            {
                return new ValidationResult(false, "");
            }
            return new ValidationResult(true, null);
        }
    }
}
