/*
 * Device list response whose Parameters map string keys to DeviceInfoParameter entries, alongside
 * the usual RequestStatus.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public class DirectConnectGetDevicesResponse : DirectConnectParametrizedOutput<Dictionary<string, DeviceInfoParameter>>, IResponse
    {
        public RequestStatus RequestStatus { get; set; }
    }
}
