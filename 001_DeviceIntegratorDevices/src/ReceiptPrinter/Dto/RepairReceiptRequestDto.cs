/*
 * Names the transaction whose receipt a repair request targets.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class RepairReceiptRequestDto
    {
        public string TransactionId { get; set; }
    }
}
