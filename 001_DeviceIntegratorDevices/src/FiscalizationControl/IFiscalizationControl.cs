/*
 * Fiscalization device: a settings flag, a status check, and receipt sending that returns a
 * string.
 */
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.FiscalizationControl;

public interface IFiscalizationControl : IDevice
{
    bool IsFiscalizationSettingsOn { get; }
    void CheckStatus();
    string SendReceipt(SendReceiptDto sendReceiptDto);
}
