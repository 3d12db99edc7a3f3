/*
 * Registers the CRT-591 as a card supplier device and forwards each ICardSupplier call to an
 * injected ICrt591Executor, which holds the native port handle and closes it on Dispose. The
 * device attribute lists ICardSupplierSettings and ICrt591Settings. CheckIfCardCollected blocks
 * the calling thread on the executor's asynchronous pickup poll.
 */
using Quaratro.Common;
using DeviceIntegrator.Devices.CardSupplier.CRT591;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.CardSupplier.CRT591
{
    [Device(Quaratro.Common.Devices.DeviceKind.CardSupplier, "Crt591CardSupplier", "CRT-591 Card Supplier", typeof(ICardSupplierSettings), typeof(ICrt591Settings))]
    public class Crt591CardSupplier : ICardSupplier
    {
        private readonly ICrt591Executor _executor;

        public Crt591CardSupplier(ICrt591Executor executor)
        {
            _executor = executor;
        }

        public bool Initialize()
        {
            return _executor.Initialize();
        }

        public void PrepareCard()
        {
            _executor.PrepareCard();
        }

        public string ReadCardNumber()
        {
            return _executor.ActivateAndReadCardNumber();
        }

        public void RejectCard()
        {
            _executor.RejectCard();
        }

        public void EjectCard()
        {
            _executor.EjectCard();
        }

        /// <summary>
        /// Blocks for up to the configured pickup timeout, at about one second per poll.
        /// </summary>
        public bool CheckIfCardCollected()
        {
            return AsyncHelper.RunSync(_executor.CheckIfCardCollectedAsync);
        }

        public void Dispose()
        {
            _executor.Dispose();
        }
    }
}
