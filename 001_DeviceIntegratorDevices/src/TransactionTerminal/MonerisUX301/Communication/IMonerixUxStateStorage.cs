/*
 * Disposable storage that opens a transaction scope, returned as IDisposable, and reports whether
 * one is active.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication
{
    public interface IMonerixUxStateStorage: IDisposable
    {
        IDisposable SetTransactionScope();
        bool IsTransactionActive();
    }
}
