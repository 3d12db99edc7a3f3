/*
 * Checks a raw response string; the method returns nothing.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Deserialization.ResponseValidator;

public interface IResponseValidator
{
    void Validate(string response);
}
