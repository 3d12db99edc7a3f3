/*
 * String precondition checks, each passing a predicate and a message to
 * ContractValidation.Validate. Length bounds are inclusive. Only IsNotEmpty treats a null string
 * as a normal failing case.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace DeviceIntegrator.Infrastructure.Validation
{
    public class StringsValidation
    {
        public void IsNotEmpty(string value, string message = "Parameter cannot be empty")
        {
            // Rejects null, "" and strings made only of whitespace, such as "  ".
            ContractValidation.Validate(() => !string.IsNullOrWhiteSpace(value), message);
        }

        public void LengthIsUpTo(string value, int length, string message)
        {
            // Inclusive bound: a 5-character string passes for length 5.
            ContractValidation.Validate(() => value.Length <= length, message);
        }

        public void LengthIsAtLeast(string value, int length, string message = "Parameter length is too short")
        {
            ContractValidation.Validate(() => value.Length >= length, message);
        }

        public void LengthEqual(string value, int length, string message)
        {
            ContractValidation.Validate(() => value.Length == length, message);
        }

        public void ShouldContain(string value, string contain, string message)
        {
            ContractValidation.Validate(() => value.Contains(contain), message);
        }

        public void ShouldMatch(string value, string pattern, string message)
        {
            // Regex.IsMatch succeeds on a match anywhere in the string, so the pattern needs
            // anchors to constrain the whole value.
            ContractValidation.Validate(() => Regex.IsMatch(value, pattern), message);
        }

        public void ShouldNotContain(string value, string contain, string message)
        {
            ContractValidation.Validate(() => !value.Contains(contain), message);
        }

        public void ShouldNotMatch(string value, string pattern, string message)
        {
            ContractValidation.Validate(() => !Regex.IsMatch(value, pattern), message);
        }

        public void IsDigitOnly(string value, string message)
        {
            // char.IsDigit accepts any Unicode decimal digit, not just 0-9, and an empty string
            // passes because All is true for no characters.
            ContractValidation.Validate(() => value.All(char.IsDigit), message);
        }
    }
}
