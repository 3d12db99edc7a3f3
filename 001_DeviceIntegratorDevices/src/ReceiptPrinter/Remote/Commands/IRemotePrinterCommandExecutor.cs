/*
 * Executes commands whose result type the caller chooses; the second overload takes a command that
 * carries a typed request.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands
{
    public interface IRemotePrinterCommandExecutor
    {
        TResult Execute<TResult>(RemoteCommand command);
        TResult Execute<TRequest, TResult>(RemoteCommand<TRequest> command);
    }
}
