/*
 * Contract for JSON messaging with DirectConnect. Connect takes an address, port, frame bytes and
 * a password; Send sends requests. Responses, events and disconnects arrive through events that
 * carry the concrete communicator.
 */
using System.Net;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Communicator;

public interface IDirectConnectJsonCommunicator
{
    event Action<DirectConnectJsonCommunicator, string> OnResponseReceive;
    event Action<DirectConnectJsonCommunicator, string> OnEventReceive;
    event Action<DirectConnectJsonCommunicator> OnDisconnected;
    void Send<TRequest>(TRequest request);
    void Connect(IPAddress ipAddress, int port, byte startOfFrame, byte endOfFrame, string password);
    void Disconnect();

    byte StartOfFrame { get; set; }
    byte EndOfFrame { get; set; }
    string Password { get; set; }
}
