/*
 * Exposes the current State and returns sale, settle and refund operations. It shares one
 * AutoResetEvent, which releases a single waiter per Set.
 */
using System.Threading;

namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn
{
    public interface IKasikornStateManager
    {
        State CurrentState { get; }
        
        Operation Sale();
        Operation Settle();
        Operation Refund();

        AutoResetEvent OperationWaiter { get; }
    }
}
