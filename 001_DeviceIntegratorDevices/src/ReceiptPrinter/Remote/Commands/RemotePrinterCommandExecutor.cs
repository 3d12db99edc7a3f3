/*
 * Runs remote commands by passing the method's enum name and payload to the shared remote printer
 * connection and returning the hub's typed reply.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;

[Dependency]
public sealed class RemotePrinterCommandExecutor : IRemotePrinterCommandExecutor
{
    private readonly IRemotePrinterConnection _remotePrinterConnection;

    public RemotePrinterCommandExecutor(IRemotePrinterConnection remotePrinterConnection)
    {
        _remotePrinterConnection = remotePrinterConnection;
    }
    
    public TResult Execute<TResult>(RemoteCommand command)
    {
        // A command without a request sends null, which the connection turns into a call with no
        // arguments.
        return _remotePrinterConnection.Invoke<TResult>(command.RemoteMethod.ToString(), null!);
    }

    public TResult Execute<TRequest, TResult>(RemoteCommand<TRequest> command)
    {
        return _remotePrinterConnection.Invoke<TResult>(command.RemoteMethod.ToString(), command.Request);
    }
}
