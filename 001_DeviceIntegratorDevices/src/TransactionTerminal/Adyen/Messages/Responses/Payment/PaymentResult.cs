/*
 * Payment outcome from the terminal: whether it went online, the authorised amount and currency,
 * the customer language and the card data.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Payment
{
    public class PaymentResult
    {
        public bool OnlineFlag { get; set; }
        public PaymentInstrumentData PaymentInstrumentData { get; set; }
        public AmountsResponse AmountsResp { get; set; }
        public string CustomerLanguage { get; set; }
    }

    public class AmountsResponse
    {
        public decimal AuthorizedAmount { get; set; }
        public string Currency { get; set; }
    }

    public class PaymentInstrumentData
    {
        public CardData CardData { get; set; }
    }
    
    public class CardData
    {
        public string PaymentBrand { get; set; }
        /// <summary>
        /// TransactionResult treats a blank MaskedPan as no card information.
        /// </summary>
        public string MaskedPan { get; set; }
        /// <summary>
        /// Starts as an empty list, so a reply without EntryMode leaves it empty rather than null.
        /// </summary>
        public List<string> EntryMode { get; set; } = new List<string>();
        public SensitiveCardData SensitiveCardData { get; set; }
    }
    
    public class SensitiveCardData
    {
        public string CardSeqNumb { get; set; }
        public string ExpiryDate { get; set; }
    }
}
