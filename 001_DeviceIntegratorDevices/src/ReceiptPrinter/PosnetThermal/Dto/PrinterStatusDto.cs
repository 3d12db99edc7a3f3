/*
 * Carries the EnqStatus and DleStatus values with a numeric error code and a message.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto
{
    public class PrinterStatusDto
    {
        public EnqStatus EnqStatus { get; set; }
        public DleStatus DleStatus { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
