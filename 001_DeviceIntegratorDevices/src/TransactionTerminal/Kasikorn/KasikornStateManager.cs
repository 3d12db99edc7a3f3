/*
 * Tracks which single terminal operation is in progress. KasikornStateManager moves from Idle to
 * Sale, Settle or Refund and hands back an Operation token, and disposing that token puts the
 * manager back to Idle. A caller therefore wraps the work in a using block on the returned token.
 * Asking for a new operation while one is still active throws.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System;
using System.Threading;

namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn;

public sealed class Operation : IDisposable
{
    public event EventHandler? Disposed;

    public void Dispose() => Disposed?.Invoke(sender: this, e: EventArgs.Empty);
}

[Dependency]
public sealed class KasikornStateManager : IKasikornStateManager
{
    public KasikornStateManager()
    {
        CurrentState = State.Idle;
        OperationWaiter = new AutoResetEvent(false);
    }

    public State CurrentState { get; private set; }

    public AutoResetEvent OperationWaiter { get; private set; }

    public Operation Sale()
    {
        return ChangeStateTo(State.Sale);
    }

    public Operation Settle()
    {
        return ChangeStateTo(State.Settle);
    }

    public Operation Refund()
    {
        return ChangeStateTo(State.Refund);
    }

    private Operation ChangeStateTo(State state)
    {
        if (CurrentState != State.Idle)
        {
            throw new InvalidOperationException($"Can't change state to {state} while another operation is in progress.");
        }

        // The state is set before the token exists, so the manager counts as busy from this point
        // until the token is disposed.
        CurrentState = state;
        var operation = new Operation();
        // Disposing the token runs Wrapper_Disposed below, and that handler sets the state back to
        // Idle.
        operation.Disposed += new EventHandler(Wrapper_Disposed);

        return operation;
    }

    private void Wrapper_Disposed(object? sender, EventArgs e)
    {
        // Any disposal of a token this manager issued resets the state, whichever operation is
        // current.
        CurrentState = State.Idle;
    }
}
