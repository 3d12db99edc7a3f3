/*
 * A disposable executor that is initialized with an address; it checks status, performs
 * transactions from a TransactionDto and raises TerminalStatusChanged events.
 */
using DeviceIntegrator.Infrastructure.TcpIp;
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public interface ITransactionExecutor : IDisposable
    {
        event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;
        bool CheckStatus();
        bool IsConfigured { get; }
        ITransactionResult PerformTransaction(TransactionDto transactionDto);
        void Initialize(string address);
    }
}
