/*
 * Holds the regular expressions for one card-read layout. InputPattern decides whether an input
 * has this layout, and the three group expressions locate the holder name, card number and
 * validity within it.
 */
namespace DeviceIntegrator.Devices.BarcodeReader.Policy.Magtek
{
    public sealed class MagtekRegexPattern
    {
        private readonly string _cardHolderGroup;
        private readonly string _cardNumberGroup;
        private readonly string _cardValidityGroup;

        private readonly string _inputPattern;

        /// <summary>
        /// Each pattern instance gets its own array, so changing the trimmed characters on one
        /// pattern affects only that pattern's parsing.
        /// </summary>
        public char[] CharactersToDump = new[] { '?', ';', '^', '=' };

        public MagtekRegexPattern(string cardHolderGroup, string cardNumberGroup, string cardValidityGroup, string inputPattern)
        {
            _cardHolderGroup = cardHolderGroup;
            _cardNumberGroup = cardNumberGroup;
            _cardValidityGroup = cardValidityGroup;
            _inputPattern = inputPattern;
        }

        public string CardHolderGroup => _cardHolderGroup;

        public string CardNumberGroup => _cardNumberGroup;

        public string CardValidityGroup => _cardValidityGroup;

        public string InputPattern => _inputPattern;
    }
}
