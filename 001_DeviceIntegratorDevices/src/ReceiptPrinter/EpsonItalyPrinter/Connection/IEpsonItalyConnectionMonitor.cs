namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.Connection
{
    /// <summary>
    /// Monitors Epson Italy printer connection
    /// </summary>
    public interface IEpsonItalyConnectionMonitor
    {
        /// <summary>
        /// Start and stop are paired; callers should stop monitoring before disposing the printer.
        /// </summary>
        void StartMonitoring();
        void StopMonitoring();
    }
}
