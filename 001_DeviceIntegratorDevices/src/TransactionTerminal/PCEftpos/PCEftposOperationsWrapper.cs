using System;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos;

/// <summary>
/// Runs the terminal's operations and keeps its state: NotInitialized until the logon succeeds,
/// then Ready, and Busy while an operation runs.
/// </summary>
[Dependency]
public sealed class PCEftposOperationsWrapper : IPCEftposOperationsWrapper
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly INormalStatusActionHandler _normalStatusActionHandler;

    public PCEftposOperationsWrapper(INormalStatusActionHandler normalStatusActionHandler)
    {
        _normalStatusActionHandler = normalStatusActionHandler;
    }

    public PCEftPosTerminalState State { get; private set; } = PCEftPosTerminalState.NotInitialized;

    public T Execute<T>(Func<T> func, Func<Exception, T> errorFunc)
    {
        try
        {
            return func();
        }
        catch (Exception e)
        {
            Logger.Error(e, $"{nameof(PCEftposOperationsWrapper)}.{nameof(Execute)}:: An error occurred.");
            return errorFunc(e);
        }
    }

    /// <summary>
    /// The state before the operation comes back after it, whether it succeeds or fails.
    /// </summary>
    public T ExecuteWithState<T>(Func<T> func, Func<Exception, T> errorFunc)
    {
        var state = State;
        State = PCEftPosTerminalState.Busy;
        try
        {
            return Execute(func, errorFunc);
        }
        finally
        {
            State = state;
        }
    }

    /// <summary>
    /// Only a ready terminal is asked; one not logged on or busy with an operation is reported as
    /// not available.
    /// </summary>
    public bool CheckTerminalStatus() =>
        State == PCEftPosTerminalState.Ready && Execute(() => _normalStatusActionHandler.Handle().IsValid, _ => false);

    public void SetAsInitialized() => State = PCEftPosTerminalState.Ready;
}
