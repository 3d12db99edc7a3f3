namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Mifare;

/// <summary>
/// Parses the card-read reply into a CardNumber rather than a ModuleState.
/// </summary>
public interface IReadCardResponseParser : IResponseParser<CardNumber>
{
}
