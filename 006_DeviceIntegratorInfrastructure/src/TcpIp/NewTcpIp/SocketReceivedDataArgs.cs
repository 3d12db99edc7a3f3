/*
 * Event data that carries a block of received bytes to DataReceived handlers; the constructor
 * stores the given sequence as it is.
 */
using System;
using System.Collections.Generic;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
  public class SocketReceivedDataArgs : EventArgs
  {
    public IEnumerable<byte> Buffer { get; }

    public SocketReceivedDataArgs(IEnumerable<byte> buffer)
    {
      Buffer = buffer;
    }
  }
}
