namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol
{
  /// <summary>
  /// One entry of an Elavon response: the 4 tag bytes and the content that followed its length.
  /// </summary>
  public sealed class TlvTag
  {
    public byte[] Command { get; init; }
    public byte[] Content { get; init; }
  }
}
