/*
 * Holds the Adyen login state in one field of a singleton, so every service that resolves it reads
 * and sets the same state.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.LoginService.StateMonitor;

[Dependency(LifetimeScope = LifetimeScope.Singleton)]
public class AdyenLoginStateManager : IAdyenLoginStateManager
{
    /// <summary>
    /// Holds LoginState's default value until one of the Set methods runs.
    /// </summary>
    private LoginState _loginState;

    public bool IsLoggedIn()
    {
        return _loginState == LoginState.LoggedIn;
    }

    public bool IsLoggedOut()
    {
        return _loginState == LoginState.LoggedOut;
    }

    public void SetLoggedOut()
    {
        _loginState = LoginState.LoggedOut;
    }

    public void SetLoggedIn()
    {
        _loginState = LoginState.LoggedIn;
    }
}
