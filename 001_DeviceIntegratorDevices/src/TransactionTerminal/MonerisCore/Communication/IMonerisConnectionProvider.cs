/*
 * Connects and runs one JSON transaction request, returning the raw string reply.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Communication
{
    public interface IMonerisConnectionProvider: ITcpIpConnectionProvider
    {
        string ConnectAndMakeTransaction(string jsonRequest);
    }
}
