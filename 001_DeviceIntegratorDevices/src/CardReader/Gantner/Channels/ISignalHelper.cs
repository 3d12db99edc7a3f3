/*
 * Sends an array of signal parameters to the device.
 */
using DeviceIntegrator.Devices.CardReader.Common;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels;

public interface ISignalHelper
{
    void SignalDeviceEx(SignalParameter[] signalPars);
}
