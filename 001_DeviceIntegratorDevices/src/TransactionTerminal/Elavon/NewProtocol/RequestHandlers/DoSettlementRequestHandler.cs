/*
 * Runs one settlement round trip with the terminal. Handle connects to the terminal IP on the port
 * and timeouts from the settlement settings, and has the request build its frame with the tag
 * factory. It then sends the frame, wraps the reply in a TcpFrame and hands the extracted tags to
 * DoSettlementResponse. The connection lives only for that call.
 */
using System.Net.Sockets;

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
    public sealed class DoSettlementRequestHandler : IElavonRequestHandler<DoSettlementRequest, DoSettlementResponse>
    {
        /// <summary>
        /// Supplies the port and the send and receive timeouts; the address comes from _ipSettings,
        /// which the other handlers use too.
        /// </summary>
        private readonly IDoSettlementRequestHandlerSettings _handlerSettings;

        private readonly ITcpCommunicationHandler    _tcpCommunicationHandler;
        private readonly ITagsByteFactory            _factory;
        private readonly ITagsExtractor              _extractor;
        private readonly ITerminalIpSettings         _ipSettings;

        public DoSettlementRequestHandler(
            ITcpCommunicationHandler             tcpCommunicationHandler,
            ITagsByteFactory                     factory,
            ITagsExtractor                       extractor,
            IDoSettlementRequestHandlerSettings  handlerSettings,
            ITerminalIpSettings                  ipSettings
        )
        {
            _tcpCommunicationHandler = tcpCommunicationHandler;
            _factory                 = factory;
            _extractor               = extractor;
            _handlerSettings         = handlerSettings;
            _ipSettings              = ipSettings;
        }

        public DoSettlementResponse Handle(DoSettlementRequest request)
        {
            try
            {
                // The communication handler is state shared across calls: each Handle connects it
                // anew and disconnects it at the end, so calls on one instance must not overlap.
                _tcpCommunicationHandler.Connect(_ipSettings.IPAddress,
                                                _handlerSettings.DefaultPort,
                                                new TcpConnectionTimeouts(
                                                        _handlerSettings.SendTimeout,
                                                        _handlerSettings.ReceiveTimeout
                                                ));

                var requestFrame = request.GetTcpFrame(_factory);
                var responseFrame = TcpFrame.Create(_tcpCommunicationHandler.SendRequestAndGetResponse(requestFrame.GetBytes()));
                return new DoSettlementResponse(_extractor.Extract(responseFrame));
            }
            finally
            {
                // Sits in finally, so Disconnect is called even after a failed Connect or a bad
                // response.
                _tcpCommunicationHandler.Disconnect();
            }
        }
    }
}
