/*
 * Reports, per transaction, whether a repair succeeded or another operation blocked it.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class RepairReceiptResponseDto
    {
        public string TransactionId { get; set; }
        public bool IsSuccess { get; set; }
        public bool OtherOperationInProgress { get; set; }
    }
}
