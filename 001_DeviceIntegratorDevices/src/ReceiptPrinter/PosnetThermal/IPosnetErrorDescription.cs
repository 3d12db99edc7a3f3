namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    /// <summary>
    /// Provides description for POSNET printer errors
    /// </summary>
    public interface IPosnetErrorDescription
    {
        /// <summary>
        /// Provides description for printer error code
        /// </summary>
        string GetErrorDescription(int code);
    }
}
