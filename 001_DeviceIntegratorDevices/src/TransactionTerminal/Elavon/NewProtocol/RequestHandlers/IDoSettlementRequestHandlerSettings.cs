/*
 * Declares the port and the send and receive timeouts for the settlement request handler, read
 * from AppSettings under the "DoSettlementRequestHandler." prefix.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Request;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.RequestHandlers
{
    [Settings("DoSettlementRequestHandler.", ConfigurationSource.AppSettings, DeviceKind.TransactionTerminal)]
    public interface IDoSettlementRequestHandlerSettings
    {
        /// <summary>
        /// No DeviceKey attributes are attached, so none of these three values declares a default
        /// or a display name here.
        /// </summary>
        int DefaultPort { get; }
        int ReceiveTimeout { get; }
        int SendTimeout { get; }
    }
}
