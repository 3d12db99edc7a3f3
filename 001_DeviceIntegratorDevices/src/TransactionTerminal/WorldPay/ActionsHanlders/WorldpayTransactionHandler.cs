/*
 * Runs one Worldpay transaction over TCP. It builds a request with a fresh reference and the
 * amount, serializes it, connects to the configured service address, sends the UTF-8 bytes and
 * reads the reply. It then disconnects and deserializes the reply into a response that is wrapped
 * as the transaction result. A connection is opened and closed on every call. There is no
 * exception handling, so a failure propagates, and if the send throws, Disconnect is not reached.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp;
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.ActionsHanlders
{
[Dependency]
    public sealed class WorldpayTransactionHandler : IWorldpayTransactionHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IWorldpayTerminalSettings _settings;
        private readonly ITcpCommunicationHandler _tcpCommunicationHandler;
        private readonly IWorldPayDeserializer _deserializer;
        private readonly IWorldPaySerializer _serializer;
        private readonly ITransactionReferenceGenerator _referenceGenerator;

        public WorldpayTransactionHandler(IWorldpayTerminalSettings settings, ITcpCommunicationHandler tcpCommunicationHandler, IWorldPayDeserializer deserializer, IWorldPaySerializer serializer, ITransactionReferenceGenerator referenceGenerator)
        {
            _settings = settings;
            _tcpCommunicationHandler = tcpCommunicationHandler;
            _deserializer = deserializer;
            _serializer = serializer;
            _referenceGenerator = referenceGenerator;
        }

        public ITransactionResult Handle(TransactionDto transactionDto)
        {
            Logger.Info("WorldpayTransactionHandler.Handle:: Transaction start");
            // Each call asks the generator for a new reference.
            var request = new TransactionRequest(_referenceGenerator.Generate(), transactionDto.Amount);
            var serializedRequest = _serializer.Serialize(request);
            _tcpCommunicationHandler.Connect(_settings.ServiceIpAddress, _settings.ServicePort);
            // UTF-8 is used both for the request bytes and for decoding the reply below.
            var result = _tcpCommunicationHandler.SendRequestAndGetResponse(Encoding.UTF8.GetBytes(serializedRequest));
            // The connection is closed before deserializing, so a malformed reply fails after the
            // socket has already been released.
            _tcpCommunicationHandler.Disconnect();

            var deserializedResult = _deserializer.Deserialize<TransactionResponse>(Encoding.UTF8.GetString(result));
            Logger.Info("WorldpayTransactionHandler.Handle:: Transaction end");
            return new WorldpayTransactionResult(deserializedResult);
        }
    }
}
