/*
 * Builds an HttpWebRequest for an Adyen request in steps, each returning the handler so the calls
 * can be chained.
 */
using System.Net;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.RequestHandler;

public interface IAdyenHttpRequestHandler
{
    IAdyenHttpRequestHandler PrepareHttpWebRequest(IAdyenRequest request);
    IAdyenHttpRequestHandler PrepareJson(IAdyenRequest request);
    /// <summary>
    /// Takes no request, so it can only work on what earlier calls left in the handler.
    /// </summary>
    IAdyenHttpRequestHandler PrepareStream();
    HttpWebRequest GetHttpWebRequest();
}
