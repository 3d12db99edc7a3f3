/*
 * Monitored TCP/IP provider that checks the terminal connection, initializes with an
 * error-carrying response, and executes a transaction for an amount.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication
{
    public interface IMonerisUxConnectionProvider : ITcpIpConnectionProviderWithMonitor
    {
        bool IsTerminalConnected();

        MonerisUxResponseWithError Initialize();

        MonerisTransactionResponse ExecuteTransaction(decimal amount);
    }
}
