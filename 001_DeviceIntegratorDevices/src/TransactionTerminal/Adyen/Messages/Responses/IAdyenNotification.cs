namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses;

/// <summary>
/// Any message the Adyen terminal sends back: a reply to a request or an event notification.
/// </summary>
public interface IAdyenNotification
{
}
