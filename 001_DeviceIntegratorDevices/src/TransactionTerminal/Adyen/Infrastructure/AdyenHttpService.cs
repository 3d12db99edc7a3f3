/*
 * Sends one Adyen request over HTTP and returns the deserialized response, raising a status event
 * before and after. The request handler builds the web request in a fixed chain (connection
 * settings, JSON body, request stream). The response handler sends it and returns the body as
 * text, and the deserializer turns that text into a response object for the given request.
 * Subscribers to TransactionStatusChanged first see the processing status, then the result taken
 * from the response.
 */
using System;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.RequestHandler;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.ResponseHandler;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Deserialization;
using DeviceIntegrator.Devices.TransactionTerminal.Events;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using LogManager = NLog.LogManager;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure
{
    [Dependency]
    public class AdyenHttpService : IAdyenHttpService
    {
        private readonly IResponseDeserializer _deserializer;
        private readonly IAdyenHttpRequestHandler _httpRequestHandler;
        private readonly IAdyenHttpResponseHandler _httpResponseHandler;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public AdyenHttpService(IResponseDeserializer deserializer, 
            IAdyenHttpRequestHandler httpRequestHandler,
            IAdyenHttpResponseHandler httpResponseHandler)
        {
            _deserializer = deserializer;
            _httpRequestHandler = httpRequestHandler;
            _httpResponseHandler = httpResponseHandler;
        }

        public event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

        public IAdyenResponse Execute(IAdyenRequest request)
        {
            // Raised before anything is built, with 0 as the second value; if any later step
            // throws, no second event follows, so subscribers are left at the processing status.
            TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs((short)TerminalStatus.TransactionProcessing, 0));

            // The order matters: PrepareStream writes the JSON made by PrepareJson into the
            // request made by PrepareHttpWebRequest, so a different order would write a null or
            // stale body, or use a missing request.
            var httpWebRequest = _httpRequestHandler
                .PrepareHttpWebRequest(request)
                .PrepareJson(request)
                .PrepareStream()
                .GetHttpWebRequest();

            Logger.Info("Trying to send request: {0}", request.Dump());

            var jsonResponse = MakeRequest(httpWebRequest);

            Logger.Info("Adyen request call JSON response: {0}", jsonResponse);

            var adyenResponse = _deserializer.Deserialize(request, jsonResponse);
            // A null deserialization result is stopped here, before the second event reads
            // adyenResponse.Response.
            ContractValidation.IsNotNull(adyenResponse, "Deserialization result is null.");

            // The second event carries the terminal's result from the response body, replacing the
            // processing status raised at the start.
            TransactionStatusChanged?.Invoke(this, new TerminalStatusEventArgs(adyenResponse.Response.Result));
            return adyenResponse;
        }

        /// <summary>
        /// ensures TLS12 during request
        /// </summary>
        private string MakeRequest(System.Net.HttpWebRequest httpWebRequest)
        {
            // The scope is disposed when the using block ends, whether the call returns or throws.
            using(ServicePointManagerHelper.SetSecurityProtocolScope(System.Net.SecurityProtocolType.Tls12))
            {
                return _httpResponseHandler.MakeRequest(httpWebRequest);
            }
        }
    }
}
