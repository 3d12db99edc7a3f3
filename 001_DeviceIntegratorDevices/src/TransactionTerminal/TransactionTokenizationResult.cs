/*
 * Plain settable strings that describe a tokenized card and its token, with no parsing or
 * validation.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public class TransactionTokenizationResult
    {
        public string CardExpiryYear { get; set; }
        public string CardExpiryMonth { get; set; }
        public string CardBrand { get; set; }
        public string Token { get; set; }
        public string CardPan { get; set; }
        public string CardScheme { get; set; }
    }
}
