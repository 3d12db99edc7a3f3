namespace DeviceIntegrator.Devices.BarcodeReader.DynaMag;

using System;
using System.Collections.Generic;
using MTLIB;

/// <summary>
/// Wraps the MTLIB driver so the reader can be replaced in tests.
/// Setup must come before Connect; Close reverses both and may be called after a partial setup.
/// </summary>
public interface IDynamagDriverWrapper
{
    /// <summary>
    /// Raised with masked card data, not the full card content.
    /// </summary>
    event EventHandler<DynaMagMaskedCardData>? CardDataReceived;

    List<MTDeviceInformation> ConnectedDevices { get; }

    MTConnectionState ConnectionState { get; }

    bool IsConnected { get; }

    void Setup();

    void Connect();

    void Close();
}
