/*
 * Scan notification for payment-card reads, adding holder first and last name and expiry year and
 * month to the card number held by the base type. Year and month are nullable so that an expiry
 * the parser could not read is passed on as absent.
 */
namespace DeviceIntegrator.Devices.BarcodeReader.Policy
{
    public sealed class CreditCardScanNotification : CardScanNotification
    {
        public CreditCardScanNotification(
            string cardNumber,
            string holderFirstName,
            string holderLastName,
            int? validToYear,
            int? validToMonth) : base(cardNumber)
        {
            this.HolderFirstName = holderFirstName;
            this.HolderLastName = holderLastName;
            this.ValidToYear = validToYear;
            this.ValidToMonth = validToMonth;
        }

        public string HolderFirstName { get; }

        public string HolderLastName { get; }

        public int? ValidToYear { get; }

        public int? ValidToMonth { get; }
    }
}
