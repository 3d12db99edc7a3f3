namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Display;

/// <summary>
/// Shares IResponseParser&lt;ModuleState&gt; with the open parser; the separate type tells close
/// from open.
/// </summary>
public interface ICloseDisplayResponseParser : IResponseParser<ModuleState>
{
}
