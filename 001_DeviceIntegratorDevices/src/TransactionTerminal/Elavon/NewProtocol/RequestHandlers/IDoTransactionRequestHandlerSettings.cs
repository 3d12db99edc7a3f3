/*
 * Holds the transaction request handler's port and its send and receive timeouts, taken from
 * AppSettings under the "DoTransactionRequestHandler." prefix.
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
    [Settings("DoTransactionRequestHandler.", ConfigurationSource.AppSettings, DeviceKind.TransactionTerminal)]
    public interface IDoTransactionRequestHandlerSettings
    {
        /// <summary>
        /// It has the same shape as the settlement and PED status settings, with no DeviceKey
        /// attributes, so no default is declared for these values.
        /// </summary>
        int DefaultPort { get; }
        int ReceiveTimeout { get; }
        int SendTimeout { get; }
    }
}
