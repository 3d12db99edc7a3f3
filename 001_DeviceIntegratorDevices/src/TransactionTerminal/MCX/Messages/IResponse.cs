/*
 * Response that creates an outcome object; TOutcome is covariant and must be a class.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages
{
    public interface IResponse<out TOutcome>
        where TOutcome : class 
    {
        TOutcome CreateOutcome();
    }
}
