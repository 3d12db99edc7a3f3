/*
 * Each request builds its own TcpFrame, using the supplied factory to encode its tag bytes.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Request
{
    public interface IRequest
    {
        TcpFrame GetTcpFrame(ITagsByteFactory factory);
    }
}
