/*
 * Broadcasts scan results to every client connected to the SignalR hub, using one client method
 * name for encrypted credit-card strings and another for plain notifications.
 */
using DeviceIntegrator.Devices.BarcodeReader.Policy;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Microsoft.AspNetCore.SignalR;

namespace DeviceIntegrator.Devices.BarcodeReader.Handler
{
    [Dependency]
    public class HubContextWrapper : IHubContextWrapper
    {
        private readonly IHubContext _hubContext;

        public HubContextWrapper(IHubContext hubContext)
        {
            _hubContext = hubContext;
        }

        public void NotifyCreditCardScanNotification(string encrypted)
        {
            // The task from SendAsync is not awaited, so this returns once the broadcast has been
            // started.
            _hubContext.Clients.All.SendAsync("sendCreditCardScanResult", encrypted);
        }

        public void NotifyCardScanNotification(CardScanNotification notification)
        {
            _hubContext.Clients.All.SendAsync("sendCardScanResult", notification);
        }
    }
}
