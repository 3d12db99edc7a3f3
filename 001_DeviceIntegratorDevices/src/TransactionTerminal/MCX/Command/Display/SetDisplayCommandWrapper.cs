/*
 * Holds one network stream and keeps the terminal display open between calls. Display writes text
 * without closing, but still sends the open request again each time. Dispose sends the close
 * request on the same stream and throws if the stream is null.
 */
using System.Net.Sockets;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Display;

using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System;

[Dependency]
public sealed class SetDisplayCommandWrapper : ISetDisplayCommandWrapper
{
    private readonly NetworkStream _stream;

    private readonly SetDisplayCommand _setDisplayCommand = new();

    public SetDisplayCommandWrapper(NetworkStream stream)
    {
        _stream = stream;
    }

    public void Dispose()
    {
        if (_stream is null)
        {
            throw new InvalidOperationException("Can't dispose while display has not been set up!");
        }

        _setDisplayCommand.Close(_stream);
    }

    public void Display(string text)
    {
        _setDisplayCommand.Display(_stream, text, closeImmediately: false);
    }
}
