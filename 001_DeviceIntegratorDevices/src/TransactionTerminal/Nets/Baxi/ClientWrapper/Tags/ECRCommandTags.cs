/*
 * Tag numbers in the 5000 block: 5000 is the envelope and 5001 to 5003 set lights.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum ECRCommandTags
    {
        ECRCommandEnvelop = 5000, // 0x00001388
        SetPinpadBacklight = 5001, // 0x00001389
        SetCardReaderBacklight = 5002, // 0x0000138A
        SetPinshieldLight = 5003, // 0x0000138B
    }
}
