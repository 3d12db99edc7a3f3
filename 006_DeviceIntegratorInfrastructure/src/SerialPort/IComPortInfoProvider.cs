using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Infrastructure.SerialPort
{
    public interface IComPortInfoProvider
    {
        /// <summary>
        /// comPortNumber and useFixedComPort default to 0 and false, so callers may pass only the
        /// metadata.
        /// </summary>
        COMPortInfo GetInfoForDevice(IOptional<DeviceMetadata> metadata, int comPortNumber = 0, bool useFixedComPort = false);

        /// <summary>
        /// asInt selects the form of the port; the result is a string either way.
        /// </summary>
        string GetSerialPortFromName(COMPortInfo comPortInfo, bool asInt = false);
    }
}
