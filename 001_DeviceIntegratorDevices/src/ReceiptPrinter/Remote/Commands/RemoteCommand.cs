 /*
  * Names a remote printer method to call; the generic subclass also carries a typed request
  * payload.
  */
 namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;

public class RemoteCommand
{
    public RemoteCommand(RemoteMethod remoteMethod)
    {
        RemoteMethod = remoteMethod;
    }
    
    public RemoteMethod RemoteMethod { get; }
}

public sealed class RemoteCommand<TRequest> : RemoteCommand
{
    public RemoteCommand(TRequest request, RemoteMethod remoteMethod) : base(remoteMethod)
    {
        Request = request;
    }

    public TRequest Request { get; }
}
