using MTLIB;

namespace DeviceIntegrator.Devices.BarcodeReader.DynaMag;

/// <summary>
/// Wraps the MTLIB driver so the reader can be replaced in tests.
/// </summary>
public interface IDynamagDriverWrapper
{
    /// <summary>
    /// Raised with masked card data, not the full card content.
    /// </summary>
    event EventHandler<DynaMagMaskedCardData> CardDataReceived;
    void Setup();
    void Close();
    void Connect();

    bool IsConnected { get; }
    List<MTDeviceInformation> ConnectedDevices { get; }
    MTConnectionState ConnectionState { get; }
}
