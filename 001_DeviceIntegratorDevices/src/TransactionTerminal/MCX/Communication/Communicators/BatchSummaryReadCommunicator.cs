/*
 * Carries out the batch summary read exchange with the terminal. Handle turns the request into
 * frame bytes through the injected builder factory, sends them over the connector's stream with
 * the terminal communicator, and hands the reply's tokens to the BatchSummaryReadResponse
 * constructor.
 */
using System.Linq;

using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication.Communicators
{
    [Dependency]
    public sealed class BatchSummaryReadCommunicator : ICommunicator<BatchSummaryReadResponse, BatchSummaryReadRequest>
    {
        private readonly ITerminalCommunicator _communicator;
        private readonly IRequestBuilderFactory _builderFactory;

        public BatchSummaryReadCommunicator(ITerminalCommunicator communicator, IRequestBuilderFactory builderFactory)
        {
            _communicator = communicator;
            _builderFactory = builderFactory;
        }

        public BatchSummaryReadResponse Handle(ITcpIpConnector connector, BatchSummaryReadRequest request)
        {
            // ToArray copies the parsed tokens into an array before the response is built from
            // them.
            return new BatchSummaryReadResponse(_communicator.MakeRequestAndGetResponse(connector.GetStream(), request.GetBytes(_builderFactory)).ToArray());
        }
    }
}
