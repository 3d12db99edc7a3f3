/*
 * Seventeen transaction outcomes: Authorised = 0 through Uncomplete = 15 are numbered implicitly,
 * and Unknown is fixed at 100.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public enum TransactionStatusOut
    {
        Authorised,
        NotAuthorised,
        NotProcessed,
        UnableToAuthorise,
        UnableToProcess,
        UnableToConnect,
        Void,
        Cancelled,
        InvalidPassword,
        AmountLimitExceeded,
        ConnectionFailure,
        TimeoutReached,
        InvoiceNotFound,
        CashBackLimitExceeded,
        CashBackNotAllowed,
        Uncomplete,
        /// <summary>
        /// Because this value is explicit, it stays 100 even if members are inserted above it.
        /// </summary>
        Unknown = 100
    }
}
