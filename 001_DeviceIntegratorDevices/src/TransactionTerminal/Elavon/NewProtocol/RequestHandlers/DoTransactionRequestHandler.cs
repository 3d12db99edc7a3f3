/*
 * Runs one sale round trip with the terminal, logging each step at debug level. Handle logs the
 * request and connects to the terminal IP with the port and timeouts from the transaction
 * settings. It builds the frame from the request's tags, sends it, and parses the reply into tags
 * for DoTransactionResponse. The finally block disconnects on every exit, whether the exchange
 * returns or throws.
 */
using System.Net.Sockets;

using NLog;

using Quaratro.Common.Logs;

using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp;

using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Request;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.RequestHandlers
{
    [Dependency]
    public sealed class DoTransactionRequestHandler : IElavonRequestHandler<DoTransactionRequest, DoTransactionResponse>
    {
        private readonly ITcpCommunicationHandler  _tcpCommunicationHandler;
        private readonly ITagsByteFactory          _factory;
        private readonly ITagsExtractor            _extractor;
        private readonly ITerminalIpSettings       _ipSettings;
        private readonly IDoTransactionRequestHandlerSettings _handlerSettings;

        public DoTransactionRequestHandler(
            ITcpCommunicationHandler                 tcpCommunicationHandler,
            ITagsByteFactory                         factory,
            ITagsExtractor                           extractor,
            IDoTransactionRequestHandlerSettings     handlerSettings,
            ITerminalIpSettings                      ipSettings
        )
        {
            _tcpCommunicationHandler = tcpCommunicationHandler;
            _factory                 = factory;
            _extractor               = extractor;
            _handlerSettings         = handlerSettings;
            _ipSettings              = ipSettings;
        }

        public DoTransactionResponse Handle(DoTransactionRequest request)
        {
            // The request is logged before connecting, so it appears in the log even when the
            // connection fails.
            Logger.Debug("Handling transaction request {0}", request.Dump());
            try
            {
                Logger.Debug("Connecting to {0}:{1}", _ipSettings.IPAddress, _handlerSettings.DefaultPort);
                // Connects anew on each call through the shared communication handler, so calls on
                // one instance must not overlap.
                _tcpCommunicationHandler.Connect(
                    _ipSettings.IPAddress, 
                    _handlerSettings.DefaultPort,
                    new TcpConnectionTimeouts(_handlerSettings.SendTimeout, _handlerSettings.ReceiveTimeout)
                );

                var requestFrame = request.GetTcpFrame(_factory);
                Logger.Debug("Sending the request");
                // The raw reply is wrapped into the frame whose Header and Payload the extractor
                // reads.
                var responseFrame = TcpFrame.Create(_tcpCommunicationHandler.SendRequestAndGetResponse(requestFrame.GetBytes()));
                Logger.Debug("Extracting the response");
                var tags  = _extractor.Extract(responseFrame);
                Logger.Debug("Creating the transcation response object");
                return new DoTransactionResponse(tags);
            }
            finally
            {
                _tcpCommunicationHandler.Disconnect();
            }
        }

        /// <summary>
        /// One static NLog logger named after this class, shared by all instances.
        /// </summary>
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
