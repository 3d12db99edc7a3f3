/*
 * Per-item Russian fiscalization data: an optional purpose, a payment subject code and extra tags
 * as key-value pairs, all carried on a receipt line.
 */
using DeviceIntegrator.Infrastructure;
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ReceiptItemAdditionalData
    {
        public ReceiptItemAdditionalDataRussianFiscalization RussianFiscalization { get; set; }
    }

    public class ReceiptItemAdditionalDataRussianFiscalization
    {
        public RussianFiscalizationPurpose? FiscalizationPurpose { get; set; }

        public int PaymentSubjectCode { get; set; }
        
        public List<KeyValueStruct> AdditionalTags { get; set; }
    }
}
