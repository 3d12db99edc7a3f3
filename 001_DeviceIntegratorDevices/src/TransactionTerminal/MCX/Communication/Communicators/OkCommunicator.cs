/*
 * Sends an OkRequest, built into bytes by the request builder factory, over the connector's
 * stream. The reply is wrapped in a TransactionDataInputResponse, the same type StopCommunicator
 * returns.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication.Communicators
{
    [Dependency]
    public class OkCommunicator : ICommunicator<TransactionDataInputResponse, OkRequest>
    {
        private readonly ITerminalCommunicator _communicator;
        private readonly IRequestBuilderFactory _builderFactory;

        public OkCommunicator(ITerminalCommunicator communicator, IRequestBuilderFactory builderFactory)
        {
            _communicator = communicator;
            _builderFactory = builderFactory;
        }

        public TransactionDataInputResponse Handle(ITcpIpConnector connector, OkRequest request)
        {
            // Only the injected services are held, so each Handle call is a single independent
            // request and reply.
            return new(_communicator.MakeRequestAndGetResponse(connector.GetStream(), request.GetBytes(_builderFactory)).ToArray());
        }
    }
}
