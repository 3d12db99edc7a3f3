/*
 * Sends a prepared HttpWebRequest and returns the response body as a string: PrepareHttpResponse
 * waits for the response, logging and rethrowing any failure, and GetJsonResponse reads the whole
 * stream as text.
 */
using System.IO; 
using System.Net;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.ResponseHandler;

[Dependency]
public class AdyenHttpResponseHandler : IAdyenHttpResponseHandler
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public string MakeRequest(HttpWebRequest httpWebRequest)
    {
        return GetJsonResponse(PrepareHttpResponse(httpWebRequest));
    }

    private static HttpWebResponse PrepareHttpResponse(HttpWebRequest request)
    {
        try
        {
            return (HttpWebResponse)request.GetResponse();
        }
        catch (Exception e)
        {
            // Logs the URI, Accept header and method as one anonymous object, then rethrows with
            // the original stack trace kept.
            Logger.Error(e, "Failed to make Adyen request call to {0}", new { Uri = request.RequestUri.ToString(), RequestType = request.Accept, RequestMethod = request.Method });
            throw;
        }
    }

    private static string GetJsonResponse(WebResponse response)
    {
        using var receiveStream = response.GetResponseStream();
        ContractValidation.IsNotNull(receiveStream, "Stream is null.");

        using var sr = new StreamReader(receiveStream);
        // An empty body comes back as an empty string.
        return sr.ReadToEnd();
    } 
}
