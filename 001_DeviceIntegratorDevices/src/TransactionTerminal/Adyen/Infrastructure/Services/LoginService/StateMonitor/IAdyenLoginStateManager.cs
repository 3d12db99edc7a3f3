/*
 * Tracks whether the Adyen session is logged in or out, through paired queries and setters.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.LoginService.StateMonitor;

public interface IAdyenLoginStateManager
{
    public bool IsLoggedIn();
    public bool IsLoggedOut();
    public void SetLoggedOut();
    public void SetLoggedIn();
}

/// <summary>
/// LoggedOut is declared first, so it is the default value of LoginState.
/// </summary>
internal enum LoginState
{
    LoggedOut,
    LoggedIn
}
