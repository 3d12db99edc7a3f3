using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    /// <summary>
    /// Handling POSNET printer errors
    /// </summary>
    public interface IPosnetErrorHandlingProvider
    {
        /// <summary>
        /// Checks if any error flag is on and if so - tries to repair the problem
        /// </summary>
        void CheckError(ISerialPort serial);
    }
}
