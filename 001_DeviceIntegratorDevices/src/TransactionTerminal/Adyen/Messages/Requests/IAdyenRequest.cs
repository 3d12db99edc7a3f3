namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests;

/// <summary>
/// A request body sent to the Adyen terminal; its type tells the deserializer which reply to expect.
/// </summary>
public interface IAdyenRequest
{
}
