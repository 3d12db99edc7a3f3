/*
 * Holds one flag marking a transaction in progress. SetTransactionScope sets it and returns this
 * object, whose Dispose clears it, so a using block bounds the transaction.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;

[Dependency(LifetimeScope = LifetimeScope.ContainerScoped)]
public class MonerixUxStateStorage : IMonerixUxStateStorage
{
    private bool _transactionActive;
    public IDisposable SetTransactionScope()
    {
        _transactionActive = true;
        return this;
    }

    public bool IsTransactionActive()
    {
        return _transactionActive;
    }

    public void Dispose()
    {
        _transactionActive = false;
    }
}
