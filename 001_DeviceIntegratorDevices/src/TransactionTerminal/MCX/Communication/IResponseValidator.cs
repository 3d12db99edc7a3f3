/*
 * Checks raw response bytes and returns whether they are valid.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication
{
    public interface IResponseValidator
    {
        bool Validate(byte[] bytes);
    }
}
