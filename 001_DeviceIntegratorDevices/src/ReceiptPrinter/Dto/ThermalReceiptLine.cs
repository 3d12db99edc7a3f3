/*
 * Receipt line extending ThermalLine with bonus amount, VAT rate as text and value, per-line
 * taxes, department, goods flag and per-item fiscalization data.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ThermalReceiptLine : ThermalLine
    {
        public decimal? BonusAmount { get; set; }
        public string VatRate { get; set; }
        public decimal VatRateValue { get; set; }
        public ThermalReceiptLineTax[] Taxes { get; set; }
        public int Department { get; set; }
        public bool IsProductGood { get; set; }
        public ReceiptItemAdditionalData AdditionalData { get; set; }
    }
}
