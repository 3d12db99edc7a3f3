/*
 * Sends a payment request and turns the JSON reply into an EspagoPaymentResponse. A factory
 * obtained from the injected delegate builds the request with its body, and GetResponse performs
 * the call. GetJsonResponse reads and logs the raw text before Json.NET deserializes it. Failures
 * while getting or parsing the response are logged with the address, Accept header, method and
 * request object, then rethrown unchanged.
 */
using System;
using System.IO;
using System.Net;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Espago;


[Dependency]
public class EspagoHttpService : IEspagoHttpService
{
    private readonly Func<IEspagoHttpRequestFactory> _httpRequestFactory;

    public EspagoHttpService(Func<IEspagoHttpRequestFactory> httpRequestFactory )
    {
        _httpRequestFactory = httpRequestFactory;
    }

    public EspagoPaymentResponse GeneratePaymentUrl(IEspagoRequest request)
    {
        // This runs outside the try block, so failures while creating the request or writing its
        // body propagate without the detailed error log below.
        var httpWebRequest = _httpRequestFactory.Invoke().CreateHttpWebRequest(request);

        try
        {
            return JsonConvert.DeserializeObject<EspagoPaymentResponse>(GetJsonResponse((HttpWebResponse)httpWebRequest.GetResponse()));
        }
        catch (Exception ex)
        {
            var requestDetails = new
            {
                Address = httpWebRequest.Address.ToString(),
                Accept = httpWebRequest.Accept,
                httpWebRequest.Method,
                Content = request
            };
            Logger.Error(ex, "Failed to make Espago request call {0}", requestDetails.Dump() );
            // A bare throw keeps the original exception and its stack trace for the caller.
            throw;
        }
    }
    
    private static string GetJsonResponse(HttpWebResponse httpWebResponse)
    {
        using (var dataStream = httpWebResponse.GetResponseStream())
        {
            ContractValidation.IsNotNull(dataStream, "Stream is null.");

            using (var streamReader = new StreamReader(dataStream!))
            {
                var responseStream = streamReader.ReadToEnd();
                Logger.Info("Json response: {0}", responseStream);

                return responseStream;
            }
        }
    }
    
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
}
