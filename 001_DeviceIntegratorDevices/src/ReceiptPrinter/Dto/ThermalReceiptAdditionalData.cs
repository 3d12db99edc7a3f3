/*
 * Receipt-level extra data, holding optional Russian fiscalization settings.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ThermalReceiptAdditionalData
    {
        public ThermalReceiptAdditionalDataRussianFiscalization RussianFiscalization { get; set; }
    }
}
