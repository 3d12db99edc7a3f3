/*
 * Queries the terminal's state in one round trip. Handle connects to the terminal IP with the port
 * and timeouts from the state-query settings and sends the frame GetPedStateRequest builds. It
 * then wraps the reply in a TcpFrame and passes the extracted tags to GetPedStateResponse.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp;

using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Request;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.RequestHandlers
{
    [Dependency]
    public sealed class GetPedStatusRequestHandler : IElavonRequestHandler<GetPedStateRequest, GetPedStateResponse>
    {
        private readonly ITerminalIpSettings _ipSettings;
        private readonly IGetPedStatusRequestHandlerSettings _handlerSettings;

        private readonly ITcpCommunicationHandler _tcpCommunicationHandler;
        /// <summary>
        /// Passed to the request, which for this query builds no tags.
        /// </summary>
        private readonly ITagsByteFactory         _factory;
        private readonly ITagsExtractor           _extractor;

        public GetPedStatusRequestHandler(ITcpCommunicationHandler tcpCommunicationHandler,
                                          ITagsByteFactory factory,
                                          ITagsExtractor extractor,
                                          IGetPedStatusRequestHandlerSettings handlerSettings,
                                          ITerminalIpSettings ipSettings)
        {
            _tcpCommunicationHandler = tcpCommunicationHandler;
            _factory                 = factory;
            _extractor               = extractor;
            _handlerSettings         = handlerSettings;
            _ipSettings              = ipSettings;
        }

        public GetPedStateResponse Handle(GetPedStateRequest request)
        {
            try
            {
                // Opened per call and closed in the finally block; the communication handler is
                // one instance held by this handler, so overlapping calls would share it.
                _tcpCommunicationHandler.Connect(_ipSettings.IPAddress,
                                                 _handlerSettings.DefaultPort,
                                                 new TcpConnectionTimeouts(_handlerSettings.SendTimeout, _handlerSettings.ReceiveTimeout));

                var requestFrame  = request.GetTcpFrame(_factory);
                var responseFrame = TcpFrame.Create(_tcpCommunicationHandler.SendRequestAndGetResponse(requestFrame.GetBytes()));
                // A reply whose header length is zero gives an empty tag list, which still reaches
                // GetPedStateResponse.
                return new GetPedStateResponse(_extractor.Extract(responseFrame));
            }
            finally
            {
                // Called on every exit, including a throw from Connect itself.
                _tcpCommunicationHandler.Disconnect();
            }
        }
    }
}
