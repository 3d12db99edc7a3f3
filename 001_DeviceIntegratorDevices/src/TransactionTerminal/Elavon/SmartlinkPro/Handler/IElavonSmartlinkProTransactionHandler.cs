using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro.Handler
{
    /// <summary>
    /// Raises TransactionStatusChanged while ExecuteTransaction is still running.
    /// </summary>
    public interface IElavonSmartlinkProTransactionHandler
    {
        event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

        /// <summary>
        /// Execute transaction request to the terminal
        /// </summary>
        /// <param name="dto">All info required for a transaction</param>
        /// <returns>Result of the transaction</returns>
        ITransactionResult ExecuteTransaction(TransactionDto dto);
    }
}
