/*
 * Declares the framed JSON transport. Open takes the remote endpoint, the start and end frame
 * bytes, a password and a client name, and read-only properties exist for each of those values.
 */
using System.Net;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Controllers;

public interface IJsonInterfaceController : IGantnerController
{
    bool Open(IPAddress remoteLocation, int port, byte startOfFrame, byte endOfFrame, string password, string clientName);

    string Target { get; }

    bool Close();

    void Send(string json);

    event Action<string> DataReceived;

    event Action ClientDisconnected;

    bool IsConnected { get; }

    byte StartOfFrame { get; }

    byte EndOfFrame { get; }

    string Password { get; }

    string ClientName { get; }
}
