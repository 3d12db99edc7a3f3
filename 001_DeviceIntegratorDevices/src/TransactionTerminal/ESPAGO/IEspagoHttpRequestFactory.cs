/*
 * Declares how an Espago request is turned into an HttpWebRequest.
 */
using System.Net;

namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
    public interface IEspagoHttpRequestFactory
    {
        HttpWebRequest CreateHttpWebRequest(IEspagoRequest request);
    }
}
