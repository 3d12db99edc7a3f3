/*
 * Carries out the end-of-day exchange with the terminal. Handle builds the EndOfDayRequest frame
 * through the builder factory, sends it over the connector's stream via the terminal communicator,
 * and wraps the reply's tokens. It follows the same send, read and checksum path as
 * BatchSummaryReadCommunicator, but the reply is wrapped in a TransactionBeginningResponse.
 */
using System.Linq;

using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication.Communicators
{
    [Dependency]
    public sealed class EndOfDayCommunicator : ICommunicator<TransactionBeginningResponse, EndOfDayRequest>
    {
        private readonly ITerminalCommunicator _communicator;
        private readonly IRequestBuilderFactory _builderFactory;

        public EndOfDayCommunicator(ITerminalCommunicator communicator, IRequestBuilderFactory builderFactory)
        {
            _communicator = communicator;
            _builderFactory = builderFactory;
        }

        public TransactionBeginningResponse Handle(ITcpIpConnector connector, EndOfDayRequest request)
        {
            return new TransactionBeginningResponse(_communicator.MakeRequestAndGetResponse(connector.GetStream(), request.GetBytes(_builderFactory)).ToArray());
        }
    }
}
