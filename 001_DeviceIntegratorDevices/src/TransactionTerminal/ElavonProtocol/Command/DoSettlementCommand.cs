using System.Collections.Generic;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Command
{
  /// <summary>
  /// Asks the terminal to settle the batch; the payload holds only the message number tag.
  /// </summary>
  public sealed class DoSettlementCommand : BaseElavonCommand
  {
    public byte[] GetCommand()
    {
      var payload = GetPayload(0, null);
      return CreateCommand(payload.Length, MessageType.DoSettlementRequest.HexToByteArray(2), payload);
    }

    protected override byte[] GetPayload(decimal amount, string description)
    {
      var list = new List<byte>();
      AddTagEftMsgNumber(list);
      return list.ToArray();
    }
  }
}
