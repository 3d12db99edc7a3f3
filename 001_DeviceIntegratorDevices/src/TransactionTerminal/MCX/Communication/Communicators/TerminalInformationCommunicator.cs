/*
 * Sends a TerminalInformationRequest over the connector's stream and returns the reply wrapped in
 * a TerminalInformationResponse.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication.Communicators
{
    [Dependency]
    public sealed class TerminalInformationCommunicator : ICommunicator<TerminalInformationResponse, TerminalInformationRequest>
    {
        private readonly ITerminalCommunicator _communicator;
        private readonly IRequestBuilderFactory _builderFactory;

        public TerminalInformationCommunicator(ITerminalCommunicator communicator, IRequestBuilderFactory builderFactory)
        {
            _communicator = communicator;
            _builderFactory = builderFactory;
        }

        public TerminalInformationResponse Handle(ITcpIpConnector connector, TerminalInformationRequest request)
        {
            // The request is sent once, and ToArray turns the communicator's result into the array
            // the response constructor takes.
            return new(_communicator.MakeRequestAndGetResponse(connector.GetStream(), request.GetBytes(_builderFactory)).ToArray());
        }
    }
}
