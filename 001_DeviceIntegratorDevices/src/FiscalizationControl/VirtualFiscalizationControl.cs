/*
 * Fiscalization control with no device behind it: it reports fiscalization as on, initializes
 * successfully, and accepts status checks and receipts without doing anything.
 */
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.FiscalizationControl
{
    [VirtualDevice]
    [Device(DeviceKind.FiscalizationControl, nameof(VirtualFiscalizationControl), "VirtualFiscalizationControl", typeof(IFiscalizationControlSettings))]
    public class VirtualFiscalizationControl : BaseFiscalizationControl
    {
        public VirtualFiscalizationControl(IFiscalizationControlSettings fiscalizationControlSettings) : base(fiscalizationControlSettings)
        {
        }
        
        public override bool Initialize()
        {
            return true;
        }
        
        public override void Dispose()
        {
        }

        public override bool IsFiscalizationSettingsOn => true;

        public override void CheckStatus()
        {
        }

        public override string SendReceipt(SendReceiptDto sendReceiptDto)
        {
            // Callers get null instead of a transaction control code, so they receive no code to
            // store or print.
            return null;
        }
    }
}
