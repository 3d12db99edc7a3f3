/*
 * One payment on a receipt: its method, amount, extra text and a custom-method flag.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ThermalPaymentMethodInfo
    {
        public ThermalPaymentMethod PaymentMethod { get; set; }
        public decimal Value { get; set; }
        public string AdditionalText { get; set; }
        public bool IsCustomPaymentMetod { get; set; }
    }
}
