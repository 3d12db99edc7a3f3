/*
 * Writes request bytes to a network stream and returns the response as tokens.
 */
using System.Collections.Generic;
using System.Net.Sockets;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication
{
    public interface ITerminalCommunicator
    {
        IEnumerable<Token> MakeRequestAndGetResponse(NetworkStream stream, byte[] requestBytes);
    }
}
