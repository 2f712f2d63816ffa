using System;
using System.Windows.Controls;
using System.Globalization;

namespace SyveDex.Helpers
{
    public class NumberValidator : ValidationRule
    {
        public override ValidationResult
      Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                if (value == null || String.IsNullOrEmpty(value.ToString()))
                {
                    return new ValidationResult(true, "");
                }
                // The parsed value is not used. Only whether parsing throws matters, and a throw
                // fails in the catch below.
                double number = Convert.ToDouble(value.ToString());
            }
            catch (Exception)
            {
                return new ValidationResult(false, "");
            }
            return new ValidationResult(true, null);
        }
    }
}
