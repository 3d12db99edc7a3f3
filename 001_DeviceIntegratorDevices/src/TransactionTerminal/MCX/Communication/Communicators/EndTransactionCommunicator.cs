/*
 * Handles an end-transaction request. The injected builder factory turns the request into bytes,
 * ITerminalCommunicator sends them over the connector's stream, and the reply is wrapped in an
 * EndTransactionResponse. The response also receives the transaction details parser factory, as in
 * ReadSingleTransactionCommunicator.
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
    public sealed class EndTransactionCommunicator : ICommunicator<EndTransactionResponse, EndTransactionRequest>
    {
        private readonly ITerminalCommunicator _communicator;
        private readonly IRequestBuilderFactory _builderFactory;
        private readonly ITransactionDetailsParserFactory _detailsParserFactory;

        public EndTransactionCommunicator(ITerminalCommunicator communicator, IRequestBuilderFactory builderFactory, ITransactionDetailsParserFactory detailsParserFactory)
        {
            _communicator = communicator;
            _builderFactory = builderFactory;
            _detailsParserFactory = detailsParserFactory;
        }

        public EndTransactionResponse Handle(ITcpIpConnector connector, EndTransactionRequest request)
        {
            // The stream is fetched from the connector on each call, and the reply is converted to
            // an array before the response is built.
            return new(_communicator.MakeRequestAndGetResponse(connector.GetStream(), request.GetBytes(_builderFactory)).ToArray(), _detailsParserFactory);
        }
    }
}
