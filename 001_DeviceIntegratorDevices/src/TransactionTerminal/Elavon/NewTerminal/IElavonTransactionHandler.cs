using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewTerminal
{
    public interface IElavonTransactionHandler
    {
        /// <summary>
        /// Raised as the terminal changes state during Handle, before the result comes back.
        /// </summary>
        event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

        /// <summary>
        /// Execute transaction request to the terminal
        /// </summary>
        /// <param name="dto">All info required for a transaction</param>
        /// <returns>Result of the transaction</returns>
        ITransactionResult Handle(TransactionDto dto);
    }
}
