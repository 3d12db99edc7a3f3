 namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote;

public interface IRemoteFiscalPrinterSettings
{
    /// <summary>
    /// Must be a non-empty, parseable, non-loopback address, checked when the hub URL is first
    /// built.
    /// </summary>
    public string Ip { get; }
    public int Port { get; }
}
