/*
 * Sends a prepared HttpWebRequest and returns the response body as a string.
 */
using System.Net;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.ResponseHandler;

public interface IAdyenHttpResponseHandler
{
    public string MakeRequest(HttpWebRequest httpWebRequest);
}
