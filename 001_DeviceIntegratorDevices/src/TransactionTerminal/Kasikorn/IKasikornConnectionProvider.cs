namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn;

/// <summary>
/// The serial link to the Kasikorn terminal: frames go out through Send and come back through
/// Received.
/// </summary>
public interface IKasikornConnectionProvider : ISerialPortConnectionProvider
{
}
