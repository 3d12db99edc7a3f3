/*
 * Handles a request over a TCP/IP connector and returns a response whose outcome is a
 * StatusOutcome. TResponse is covariant and TRequest contravariant, so a communicator that returns
 * a derived response, or accepts a base request, fits where the wider pair is expected.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;
using DeviceIntegrator.Infrastructure.TcpIp;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication.Communicators
{
    public interface ICommunicator<out TResponse, in TRequest>
        where TResponse : class, IResponse<StatusOutcome>
        where TRequest : class, IRequest
    {
        TResponse Handle(ITcpIpConnector connector, TRequest request);
    }
}
