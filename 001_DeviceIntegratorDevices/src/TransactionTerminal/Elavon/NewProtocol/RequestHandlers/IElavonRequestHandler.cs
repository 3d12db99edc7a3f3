/*
 * Declares the generic Elavon request handler contract and the PED status handler's port and
 * timeout settings.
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
    /// <summary>
    /// TRequest is contravariant and TResponse covariant. Both are constrained to classes, which
    /// variance needs, so a handler of a base request type can serve a derived request.
    /// </summary>
    public interface IElavonRequestHandler<in TRequest, out TResponse> 
        where TRequest : class, IRequest 
        where TResponse : class
    {
        TResponse Handle(TRequest request);
    }

    /// <summary>
    /// These settings are read under the "GetPedStatusRequestHandler." AppSettings prefix.
    /// </summary>
    [Settings("GetPedStatusRequestHandler.", ConfigurationSource.AppSettings, DeviceKind.TransactionTerminal)]
    public interface IGetPedStatusRequestHandlerSettings 
    {
        int DefaultPort { get; }
        int ReceiveTimeout { get; }
        int SendTimeout { get; }
    }
}
