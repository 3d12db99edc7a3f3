/*
 * Sends a message on a stream and parses the reply with a parser type built through its
 * parameterless constructor.
 */
using System.Net.Sockets;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication
{
    public interface IMonerisUxCommunicator
    {
        MonerisUxResponse Execute<TResponseParser>(NetworkStream stream, byte[] message) where TResponseParser: IMonerisParser, new();
    }
}
