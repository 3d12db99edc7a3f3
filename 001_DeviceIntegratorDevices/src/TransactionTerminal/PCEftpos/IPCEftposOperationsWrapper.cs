/*
 * Tracks terminal state as NotInitialized, Busy or Ready, and runs functions through Execute or
 * ExecuteWithState, each pairing a result function with a Func<Exception, T> that yields a
 * fallback T.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos;

public enum PCEftPosTerminalState
{
    NotInitialized,
    Busy,
    Ready,
}

public interface IPCEftposOperationsWrapper
{
    T Execute<T>(Func<T> func, Func<Exception, T> errorFunc);

    T ExecuteWithState<T>(Func<T> func, Func<Exception, T> errorFunc);

    bool CheckTerminalStatus();

    void SetAsInitialized();

    PCEftPosTerminalState State { get; }
}
