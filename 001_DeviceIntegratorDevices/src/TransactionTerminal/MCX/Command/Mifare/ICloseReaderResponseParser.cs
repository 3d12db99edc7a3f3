namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Mifare;

/// <summary>
/// Shares IResponseParser&lt;ModuleState&gt; with the open-reader parser; this type marks the close
/// reply.
/// </summary>
public interface ICloseReaderResponseParser : IResponseParser<ModuleState>
{
}
