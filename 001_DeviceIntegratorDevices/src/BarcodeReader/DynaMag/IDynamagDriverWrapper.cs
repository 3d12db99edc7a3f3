namespace DeviceIntegrator.Devices.BarcodeReader.DynaMag;

using System;
using System.Collections.Generic;
using MTLIB;

/// <summary>
/// Setup must come before Connect; Close reverses both and may be called after a partial setup.
/// </summary>
public interface IDynamagDriverWrapper
{
    event EventHandler<DynaMagMaskedCardData>? CardDataReceived;

    List<MTDeviceInformation> ConnectedDevices { get; }

    MTConnectionState ConnectionState { get; }

    bool IsConnected { get; }

    void Setup();

    void Connect();

    void Close();
}
