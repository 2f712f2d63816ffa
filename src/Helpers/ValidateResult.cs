/*
 * Holds a validation outcome that starts valid, with an empty message and IsCheckcussed true.
 */
namespace SyveDex.Helpers
{
    public class ValidateResult
    {
        public bool IsValid { get; set; } = true;//No error
        public string Message { get; set; } = "";
        public bool IsCheckcussed { get; set; } = true;
    }
}
