/*
 * DoSettlement runs a SmartlinkPro settlement and returns its result as a bool.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro.Handler
{
    public interface IElavonSmartlinkProSettlementHandler
    {
        bool DoSettlement();
    }
}
