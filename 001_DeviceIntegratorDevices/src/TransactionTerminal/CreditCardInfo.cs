/*
 * Holds a card's provider name and public number, plus an optional tokenization result that
 * callers can attach after construction.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public class CreditCardInfo
    {
        public CreditCardInfo()
            : this(string.Empty, string.Empty)
        {
        }

        public CreditCardInfo(string providerName, string publicNumber)
        {
            ProviderName = providerName;
            PublicNumber = publicNumber;
        }

        public string ProviderName { get; }
        public string PublicNumber { get; }

        public TransactionTokenizationResult TokenizationResult { get; set; }
        /// <summary>
        /// Joins the two values with one space, so ("ProviderA", "1234") gives "ProviderA 1234" and
        /// the parameterless instance gives a single space.
        /// </summary>
        public override string ToString()
        {
            return ProviderName + " " + PublicNumber;
        }
    }
}
