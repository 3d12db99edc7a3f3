/*
 * A disposable device with an address, flags for configuration and for cancelling, and a status
 * event; it turns a TransactionDto into an ITransactionResult and exposes a daily settlement
 * provider.
 */
using DeviceIntegrator.Infrastructure.Devices;
using System;
using System.Xml.Serialization;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public interface ITransactionTerminal : IDevice, IDisposable
    {
        event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;
        string Address { get; }
        bool CanCancelTransaction { get; }
        bool IsConfigured { get; }
        bool CheckTerminalStatus();
        ITransactionResult ExecuteTransaction(TransactionDto transactionDto);
        void CancelTransaction();
        IDailySettlementProvider DailySettlementProvider { get; }
    }
}
