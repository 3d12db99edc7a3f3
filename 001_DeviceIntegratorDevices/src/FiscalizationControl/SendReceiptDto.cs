/*
 * Carries one receipt's data into SendReceipt, which formats the totals and tax pairs with two
 * comma decimals.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.FiscalizationControl
{
    public class SendReceiptDto
    {
        public SendReceiptDto()
        {
            // Starting with an empty list lets SendReceipt read Vat.Count without a null check; up
            // to four entries are accepted.
            Vat = new List<Tax>();
        }

        public string ReceiptDate { get; set; }

        public string ReceiptId { get; set; }

        public ReceiptType ReceiptType { get; set; }

        public decimal BruttoTotal { get; set; }

        public decimal BruttoNegativeTotal { get; set; }

        public List<Tax> Vat { get; set; }

        public class Tax
        {
            public decimal Rate { get; set; }

            public decimal Value { get; set; }
        }
    }
}
