namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Mifare;

/// <summary>
/// Shares IResponseParser&lt;ModuleState&gt; with the close-reader parser; this type marks the open
/// reply.
/// </summary>
public interface IOpenReaderResponseParser : IResponseParser<ModuleState>
{
}
