/*
 * Builds the TCP frame for a settlement request: one message-number tag holding the characters '0'
 * and '1', sent as message type DoSettlementRequest with 2 as the first argument.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Request;

public class DoSettlementRequest : IRequest
{
    public TcpFrame GetTcpFrame(ITagsByteFactory factory)
    {
        var sales = factory.CreateWithCharTag(EFTTags.TAG_EFT_MESSAGE_NUMBER, '0', '1');
        return TcpFrame.Create(2, Enums.MessageType.DoSettlementRequest, sales);
    }
}
