/*
 * Operation states: Idle plus one state per operation the state manager offers.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn
{
    public enum State
    {
        Idle, Sale, Settle, Refund
    }
}
