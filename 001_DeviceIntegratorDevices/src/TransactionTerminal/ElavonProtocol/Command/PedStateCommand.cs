using System.Collections.Generic;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Command
{
  /// <summary>
  /// Asks the terminal for its PED state; the command carries no tags.
  /// </summary>
  public sealed class PedStateCommand : BaseElavonCommand
  {
    public byte[] GetCommand()
    {
      var payload = GetPayload(0, null);
      return CreateCommand(payload.Length, MessageType.GetPedState.HexToByteArray(2), payload);
    }

    protected override byte[] GetPayload(decimal amount, string description)
    {
      var list = new List<byte>();
      return list.ToArray();
    }
  }
}
