/*
 * Logout request with an empty body; only its type is used.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Logout
{
    public class AydenLogoutRequest : IAdyenRequest
    {
    }
}
