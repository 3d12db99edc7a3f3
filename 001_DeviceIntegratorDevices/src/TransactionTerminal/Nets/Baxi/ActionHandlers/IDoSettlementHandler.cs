/*
 * Runs a settlement with no input and no return value.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers
{
    public interface IDoSettlementHandler
    {
        void Handle();
    }
}
