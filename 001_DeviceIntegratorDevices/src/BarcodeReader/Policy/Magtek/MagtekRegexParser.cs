/*
 * Extracts card fields from one input, using the group expressions of one chosen pattern. Each
 * Parse method runs its own Regex.Match over the whole input, strips the pattern's separator
 * characters from the matched text, and cleans the rest. A failed or blank match yields empty
 * strings or nulls.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace DeviceIntegrator.Devices.BarcodeReader.Policy.Magtek
{
    internal sealed class MagtekRegexParser : IMagtekRegexParser
    {
        private readonly string _input;
        private readonly MagtekRegexPattern _pattern;

        public MagtekRegexParser(string input, MagtekRegexPattern pattern)
        {
            _input = input;
            _pattern = pattern;
        }

        public string Input => _input;

        public MagtekRegexPattern Pattern => _pattern;

        public string ParseCardNumber()
        {
            // Value is the whole match, not a captured group, so the separators around the number
            // are included. Example: with \?;(.+)\= on text containing ?;1234=, Value is ?;1234=.
            // TrimStart leaves 1234=, and the digit filter returns 1234.
            var regexMatch = Regex.Match(_input, _pattern.CardNumberGroup);

            if (!regexMatch.Success || string.IsNullOrWhiteSpace(regexMatch.Value))
            {
                return string.Empty;
            }

            var parsedWithNoise = regexMatch.Value.TrimStart(_pattern.CharactersToDump);

            var parsedWithoutNoise = string.Concat(parsedWithNoise.Where(char.IsDigit));

            return parsedWithoutNoise;
        }

        public (string cardHolderFirstName, string cardHolderLastName) ParseCardHolder()
        {
            var regexMatch = Regex.Match(_input, _pattern.CardHolderGroup);

            if (!regexMatch.Success || string.IsNullOrWhiteSpace(regexMatch.Value))
            {
                return (string.Empty, string.Empty);
            }

            // Separators are trimmed at both ends, then the name splits on '/' into last name
            // first and first name second. That is why the tuple is built in swapped order:
            // ^LAST/FIRST^ becomes (FIRST, LAST).
            var splitted = regexMatch.Value.Trim(_pattern.CharactersToDump).Split('/');

            return (splitted[1].Trim(), splitted[0].Trim());
        }

        public (int? parsedValidToYear, int? parsedValidToMonth) ParseValidTo()
        {
            var regexMatch = Regex.Match(_input, _pattern.CardValidityGroup);

            if (!regexMatch.Success || string.IsNullOrWhiteSpace(regexMatch.Value))
            {
                return (null, null);
            }

            var parsedWithNoise = regexMatch.Value.TrimStart(_pattern.CharactersToDump);

            var parsedWithoutNoise = string.Concat(parsedWithNoise.Where(char.IsDigit));

            // Digits one and two are read as the year and digits three and four as the month. The
            // year keeps its two-digit value and is not expanded to four digits.
            var yearParsed = int.TryParse(parsedWithoutNoise.Substring(0, 2), out var year);
            var monthParsed = int.TryParse(parsedWithoutNoise.Substring(2, 2), out var month);

            if (!yearParsed || !monthParsed)
            {
                return (null, null);
            }

            return (year, month);
        }
    }
}
