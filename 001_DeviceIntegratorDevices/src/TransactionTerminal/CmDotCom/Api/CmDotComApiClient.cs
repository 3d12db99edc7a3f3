/*
 * Sends typed requests to the terminal REST API and returns the raw typed response, logging each
 * request and its outcome. Each call builds its own RestClient from the configured base URL with a
 * Newtonsoft serializer, adds the API key header, and disposes the client when the call returns.
 * The request object supplies its own relative endpoint. Callers decide success from IsSuccessful
 * and Data, since failures come back as responses rather than exceptions.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api
{
    [Dependency]
    public class CmDotComApiClient : ICmDotComApiClient
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ICmDotComSettings _settings;

        public CmDotComApiClient(ICmDotComSettings settings)
        {
            _settings = settings;
        }

        public RestResponse<TResponse> CallPost<TRequest, TResponse>(TRequest request) where TRequest : CmDotComRequestBase
            where TResponse : CmDotComResponseBase
        {
            // A new client per call, disposed by the using declaration at method exit, so no
            // connection state is shared between calls.
            using var client = GetRestClient(_settings.BaseUrl);

            var restRequest = new RestRequest(request.Endpoint, Method.Post)
                .AddJsonBody(request)
                .AddHeader("Content-Type", "application/json")
                .AddHeader("API-Key", _settings.ApiKey);

            Logger.Info("Request for CmDotCom POST {Endpoint} {Request}", request.Endpoint, request.Dump());

            // RestSharp's Execute reports HTTP and transport failures through IsSuccessful and
            // ErrorException instead of throwing, and Data is null when the body could not be
            // deserialized.
            var response = client.Execute<TResponse>(restRequest);

            if (response.IsSuccessful)
            {
                Logger.Info("Response for CmDotCom POST {Endpoint} {Content}", request.Endpoint, response.Content);
            }
            else
            {
                Logger.Error("Error Response for CmDotCom POST {Endpoint} {Response}", request.Endpoint, response.Dump());
            }

            return response;
        }

        public RestResponse<TResponse> CallGet<TRequest, TResponse>(TRequest request) where TRequest : CmDotComRequestBase
            where TResponse : CmDotComResponseBase
        {
            using var client = GetRestClient(_settings.BaseUrl);

            // No JSON body is attached for GET; everything the call needs is in the endpoint path.
            var restRequest = new RestRequest(request.Endpoint, Method.Get)
                .AddHeader("Content-Type", "application/json")
                .AddHeader("API-Key", _settings.ApiKey);

            Logger.Info("Request for CmDotCom GET {Endpoint}", request.Endpoint);

            var response = client.Execute<TResponse>(restRequest);

            if (response.IsSuccessful)
            {
                Logger.Info("Response for CmDotCom GET {Endpoint} {Content}", request.Endpoint, response.Content);
            }
            else
            {
                Logger.Error("Error Response for CmDotCom GET {Endpoint} {Response}", request.Endpoint, response.Dump());
            }

            return response;
        }

        private static RestClient GetRestClient(string baseUrl)
        {
            var client = new RestClient(baseUrl, configureSerialization: s => s.UseNewtonsoftJson(RestSharpSettings));

            return client;
        }

        /// <summary>
        /// Built anew on each access. Null properties are left out of request bodies, defaults such
        /// as zero amounts are kept, and no type metadata is written.
        /// </summary>
        private static Newtonsoft.Json.JsonSerializerSettings RestSharpSettings => new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver(),
            DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include,
            TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None,
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
            Formatting = Newtonsoft.Json.Formatting.None,
            ConstructorHandling = Newtonsoft.Json.ConstructorHandling.AllowNonPublicDefaultConstructor
        };
    }
}
