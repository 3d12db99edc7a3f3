/*
 * The two ways of reaching the terminal, passed to every handler and to the client resolver.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers
{
    public enum GeideaImplementationType
    {
        Com,
        TcpIp
    }
}
