/*
 * Plain data holder for a card terminal's tokenization result: the token plus card details such as
 * expiry, brand, scheme and PAN, all held as strings.
 */
namespace SignalRHost.Dto
{
    /// <summary>
    /// Card terminal tokenization response model.
    /// </summary>
    public class CardTerminalTokenizationResponse
    {
        public string CardExpiryYear { get; set; }

        public string CardExpiryMonth { get; set; }

        public string CardBrand { get; set; }

        public string Token { get; set; }

        public string CardPan { get; set; }

        public string CardScheme { get; set; }
    }
}
