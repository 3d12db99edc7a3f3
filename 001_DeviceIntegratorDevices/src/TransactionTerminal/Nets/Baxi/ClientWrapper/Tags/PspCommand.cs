/*
 * Command numbers 1 to 3: get customer info, set customer info, or generate a signature token.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum PspCommand
    {
        GETCustomerInfo = 1,
        SETCustomerInfo = 2,
        GenerateSignatureToken = 3, // 0x00000003
    }
}
