using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    /// <summary>
    /// Cancels open receipts
    /// </summary>
    public interface ICancelReceiptProvider
    {
        /// <summary>
        /// Cancels open receipt
        /// </summary>
        void CancelPreviousReceipt(ISerialPort serial);
    }
}
