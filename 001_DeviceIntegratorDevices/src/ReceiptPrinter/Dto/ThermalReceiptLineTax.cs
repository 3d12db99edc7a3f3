/*
 * One tax on a receipt line: name, type, configured value and calculated value.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ThermalReceiptLineTax
    {
        public string Name { get; set; }
        public TaxValueType TaxType { get; set; }
        public decimal Value { get; set; }
        public decimal CalculatedValue { get; set; }
    }
}
