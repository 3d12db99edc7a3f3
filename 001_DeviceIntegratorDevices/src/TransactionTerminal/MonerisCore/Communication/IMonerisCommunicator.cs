/*
 * Sends a string request over a network stream and returns a string reply.
 */
using System.Net.Sockets;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Communication
{
    public interface IMonerisCommunicator
    {
        string Handle(NetworkStream stream, string request);
    }
}
