/*
 * Common fields of incoming DirectConnect messages, both responses and notifications. The generic
 * subclass adds a typed Parameters payload. Caption is the field the parsers match to pick the
 * message type.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes
{
    public class DirectConnectOutput
    {
        public Guid Id { get; set; }
        public string Caption { get; set; }
        public string UniqueDeviceId { get; set; }
        public bool IsResponse { get; set; }
        public bool IsNotification { get; set; }
        public Guid RequestId { get; set; }
    }

    public class DirectConnectParametrizedOutput<TParameters> : DirectConnectOutput
    {
        public TParameters Parameters { get; set; }
    }
}
