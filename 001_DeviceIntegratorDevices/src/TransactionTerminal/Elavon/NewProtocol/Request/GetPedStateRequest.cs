/*
 * Builds a state query frame with no tags: the payload is null and the tag factory is not used.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Request
{
    public class GetPedStateRequest : IRequest
    {
        public TcpFrame GetTcpFrame(ITagsByteFactory factory)
        {
            return TcpFrame.Create(2, Enums.MessageType.GetPedState, null);
        }
    }
}
