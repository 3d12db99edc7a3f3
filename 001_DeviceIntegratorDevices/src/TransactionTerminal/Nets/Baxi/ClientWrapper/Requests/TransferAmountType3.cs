/*
 * Values are the characters '0' to '2'; only '2' has a meaningful name, VAT.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests
{
    public enum TransferAmountType3
    {
        NotInUse1 = '0' /*48*/,
        NotInUse2 = '1' /*49*/,
        VAT = '2', // 0x00000032
    }
}
