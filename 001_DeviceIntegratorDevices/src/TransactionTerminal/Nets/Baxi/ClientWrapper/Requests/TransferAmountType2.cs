/*
 * Single-member enum whose only value is the character '0' (48).
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests
{
    public enum TransferAmountType2
    {
        NotInUse = '0' /*48*/,
    }
}
