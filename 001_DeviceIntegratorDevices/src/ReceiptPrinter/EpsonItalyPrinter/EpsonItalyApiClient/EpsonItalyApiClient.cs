/*
 * Wraps the HTTP API of a printer host on localhost, at the port from settings, for printer state,
 * transaction registration, the cash drawer and sales header configuration. Each call builds its
 * own RestClient with JSON headers and Newtonsoft settings and disposes it when the method
 * returns, so no client is shared between calls. Failures come back as values (an error state,
 * null data or false) rather than as exceptions thrown by these methods.
 */
using System.Collections.Generic;
using System.Net;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient.Requests;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient.Response;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NLog;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient
{
    [Dependency]
    public class EpsonItalyApiClient : IEpsonItalyApiClient
    {
        private readonly IEpsonItalyPrinterSettings _settings;
        /// <summary>
        /// Rebuilt on every access, so a changed port setting applies to the next request.
        /// </summary>
        private string HostAddress => $"http://localhost:{_settings.LocalHostPort}";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public EpsonItalyApiClient(IEpsonItalyPrinterSettings settings)
        {
            _settings = settings;
        }
        public PrinterStateResponse GetPrinterState()
        {
            using var client = GetRestClient();
            var request = new RestRequest("/peri/print/state", Method.Get);
            var response = client.Execute(request);

            // An empty body or any status other than 200 is treated as no connection. The caller
            // gets a response whose ErrorCode is set and whose other fields are null.
            if (string.IsNullOrEmpty(response.Content) || response.StatusCode != HttpStatusCode.OK)
            {
                Logger.Error(response.ErrorException,
                    "Epson Italy printer host {hostAddress} returned status code {statusCode}. Exception message: {exception}",
                    HostAddress, response.StatusCode, response.ErrorMessage);

                return new PrinterStateResponse { ErrorCode = "Failed to connect to printer host" };
            }

            var printerStateResponse = JsonConvert.DeserializeObject<PrinterStateResponse>(response.Content);

            // An ErrorCode reported by the device is only logged. The deserialized state is still
            // returned so the caller can inspect it.
            if (!string.IsNullOrEmpty(printerStateResponse.ErrorCode))
            {
                Logger.Error("Epson Italy printer host {hostAddress} returned status code {statusCode}, printer state: {state}",
                    HostAddress, response.StatusCode, response.Content);
            }

            return printerStateResponse;
        }

        public RegisterTransactionResponse RegisterTransaction(RegisterTransactionRequest transactionRequest)
        {
            using var client = GetRestClient();
            var request = new RestRequest("/register", Method.Post);
            request.AddJsonBody(transactionRequest);
            // Data is null when the request fails or the body cannot be deserialized, so callers
            // must check for null.
            return client.Execute<RegisterTransactionResponse>(request).Data;
        }

        public bool OpenCashDrawer()
        {
            using var client = GetRestClient();
            var request = new RestRequest("/peri/drawer", Method.Post);
            var response = client.Execute(request);

            // Only 200 counts as success; other 2xx codes, such as 204, return false.
            return response.StatusCode == HttpStatusCode.OK;
        }

        public bool ConfigureSalesHeader(ConfigureSalesHeaderRequest salesHeaderRequest)
        {
            using var client = GetRestClient();
            var request = new RestRequest("/cfg", Method.Post);
            request.AddJsonBody(salesHeaderRequest);
            var response = client.Execute(request);

            return response.StatusCode == HttpStatusCode.OK;
        }

        private RestClient GetRestClient()
        {
            var client = new RestClient(HostAddress,
                configureSerialization: s => s.UseNewtonsoftJson(GetRestSharpSettings()));

            client.AddDefaultHeaders(new Dictionary<string, string>
            {
                {"Content-Type", "application/json; charset=utf-8"},
                {"Accept", "application/json"}
            });

            return client;
        }

        private JsonSerializerSettings GetRestSharpSettings()
        {
            // NullValueHandling.Ignore drops null properties from request bodies, so a receipt
            // with no Customer sends no Ctm key. DefaultValueHandling.Include keeps zero values
            // such as Amt 0.
            return new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver(),
                DefaultValueHandling = DefaultValueHandling.Include,
                TypeNameHandling = TypeNameHandling.None,
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Newtonsoft.Json.Formatting.None,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
            };
        }

    }
}
