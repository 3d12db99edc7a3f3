/*
 * Disposable VX520 connection that opens a serial port and runs transactions for an amount and a
 * currency.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520;

public interface IVX520Terminal : IDisposable
{
    bool ConnectViaSerialPort(string port);
    bool IsConnected { get; }
    VX520TransactionResult MakeTransaction(decimal amount, string currencyCode);
}
