/*
 * Sends a PurchaseRequest over the connector's stream and returns the terminal's reply as a
 * TransactionBeginningResponse.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication.Communicators
{
    [Dependency]
    public sealed class PurchaseCommunicator : ICommunicator<TransactionBeginningResponse, PurchaseRequest>
    {
        private readonly ITerminalCommunicator _communicator;
        private readonly IRequestBuilderFactory _builderFactory;

        public PurchaseCommunicator(ITerminalCommunicator communicator, IRequestBuilderFactory builderFactory)
        {
            _communicator = communicator;
            _builderFactory = builderFactory;
        }

        public TransactionBeginningResponse Handle(ITcpIpConnector connector, PurchaseRequest request)
        {
            // GetBytes receives the builder factory to produce the request bytes, and ToArray
            // turns the reply into an array before it reaches the response constructor.
            return new(_communicator.MakeRequestAndGetResponse(connector.GetStream(), request.GetBytes(_builderFactory)).ToArray());
        }
    }
}
