/*
 * Sends a ReadSingleTransactionRequest over the connector's stream and wraps the reply in a
 * ReadSingleTransactionResponse. As in EndTransactionCommunicator, the response receives the
 * transaction details parser factory along with the reply array.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Transaction;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication.Communicators
{
    [Dependency]
    public sealed class ReadSingleTransactionCommunicator : ICommunicator<ReadSingleTransactionResponse, ReadSingleTransactionRequest>
    {
        private readonly ITerminalCommunicator _communicator;
        private readonly IRequestBuilderFactory _builderFactory;
        private readonly ITransactionDetailsParserFactory _detailsParserFactory;

        public ReadSingleTransactionCommunicator(ITerminalCommunicator communicator, IRequestBuilderFactory builderFactory, ITransactionDetailsParserFactory detailsParserFactory)
        {
            _communicator = communicator;
            _builderFactory = builderFactory;
            _detailsParserFactory = detailsParserFactory;
        }

        public ReadSingleTransactionResponse Handle(ITcpIpConnector connector, ReadSingleTransactionRequest request)
        {
            // Building, sending and reading happen in one expression with no try, so any exception
            // from the stream, the builder or the communicator reaches the caller.
            return new(_communicator.MakeRequestAndGetResponse(connector.GetStream(), request.GetBytes(_builderFactory)).ToArray(), _detailsParserFactory);
        }
    }
}
