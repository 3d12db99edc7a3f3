/*
 * Sends a TerminalStatusReadRequest and wraps the reply in a TerminalStatusReadResponse. Unlike
 * the other communicators, it passes the exchange through ActionRepeater.RepeatOnError with the
 * arguments 3 and 500.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;
using System.Linq;
using Quaratro.Common;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication.Communicators
{
    [Dependency]
    public sealed class TerminalStatusReadCommunicator : ICommunicator<TerminalStatusReadResponse, TerminalStatusReadRequest>
    {
        private readonly ITerminalCommunicator _communicator;
        private readonly IRequestBuilderFactory _builderFactory;

        public TerminalStatusReadCommunicator(ITerminalCommunicator communicator, IRequestBuilderFactory builderFactory)
        {
            _communicator = communicator;
            _builderFactory = builderFactory;
        }

        public TerminalStatusReadResponse Handle(ITcpIpConnector connector, TerminalStatusReadRequest request)
        {
            // The lambda holds GetStream, GetBytes and the exchange, so any repeat reruns all
            // three. ToArray applies only to the value RepeatOnError returns.
            return new(ActionRepeater.RepeatOnError(() => _communicator.MakeRequestAndGetResponse(connector.GetStream(), request.GetBytes(_builderFactory)), 3, 500).ToArray());
        }
    }
}
