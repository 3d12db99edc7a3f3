/*
 * Turns a raw response string into an IAdyenResponse, using the request that produced it.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Deserialization;

public interface IResponseDeserializer
{
    IAdyenResponse Deserialize(IAdyenRequest request, string response);
}
