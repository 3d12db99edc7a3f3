/*
 * Abstract base for push-style card readers: it holds a SignalR hub context and the hub method
 * name subclasses can use to broadcast scan results, leaving setup, disposal and pushing abstract.
 */
using Microsoft.AspNetCore.SignalR;

namespace DeviceIntegrator.Devices.CardReader
{
    public abstract class BaseCardReader : Infrastructure.Devices.IPushDevice, ICardReader
    {
        protected readonly IHubContext _hubContext;
        protected const string SendCardScanResultHubMethod = "sendCardScanResult";

        protected BaseCardReader(IHubContext hubContext)
        {
            _hubContext = hubContext;
        }

        public abstract bool Initialize();
        public abstract void Dispose();
        public abstract void Push(object data);

        public virtual void DoOnCardScan(bool isSuccess) { }
    }
}
