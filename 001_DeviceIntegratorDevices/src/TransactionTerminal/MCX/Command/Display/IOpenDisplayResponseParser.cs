namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Display;

/// <summary>
/// Shares IResponseParser&lt;ModuleState&gt; with the close parser; the separate type tells open
/// from close.
/// </summary>
public interface IOpenDisplayResponseParser : IResponseParser<ModuleState>
{
}
