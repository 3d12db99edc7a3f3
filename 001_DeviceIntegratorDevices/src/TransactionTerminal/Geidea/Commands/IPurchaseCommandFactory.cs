/*
 * Builds the purchase command string for a transaction; the flag chooses whether the terminal
 * prints.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Commands
{
    public interface IPurchaseCommandFactory
    {
        string Create(TransactionDto transactionDto, Boolean printOnTerminal);
    }
}
