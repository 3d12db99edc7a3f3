/*
 * Logs the terminal in and out through Adyen requests, using a shared state manager to skip a call
 * when the state is already the target one. Each call sends its request, checks the response is
 * valid, logs the result, and only then records the new state.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.LoginService.StateMonitor;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Login;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Logout;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Logout;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.LoginService;

[Dependency]
public class AydenLoginService : ILoginService
{
    private readonly ITime _time;
    private readonly IAdyenHttpService _adyenHttpService;
    private readonly IAdyenLoginStateManager _loginStateMonitor;

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public AydenLoginService(ITime time, 
        IAdyenHttpService adyenHttpService,
        IAdyenLoginStateManager loginStateMonitor)
    {
        _time = time;
        _adyenHttpService = adyenHttpService;
        _loginStateMonitor = loginStateMonitor;
    }
   
    public void Login()
    {
        // A new state manager holds LoginState's default value, so the first Login sends a request
        // unless that default is LoggedIn.
        if(_loginStateMonitor.IsLoggedIn())
            return;

        // The login request is stamped with the current UTC time from the injected clock.
        var loginReq = new AydenLoginRequest(_time.NowUtc());
        var response = _adyenHttpService.Execute(loginReq);
        
        // SetLoggedIn comes after this check, so the state is recorded only once the response has
        // been found valid.
        ContractValidation.Conditions.ShouldBeTrue(response.Response.IsValid, "Login failed.");
        Logger.Info($"{nameof(AydenLoginService)}.{nameof(Login)}:: Login result - {response.Response.Result}");
        _loginStateMonitor.SetLoggedIn();
    }

    public void Logout()
    {
        // Only an explicit LoggedOut state skips the call; any other state, including the initial
        // one, sends the logout request.
        if(_loginStateMonitor.IsLoggedOut())
            return;

        var logoutReq = new AydenLogoutRequest();
        var response = _adyenHttpService.Execute(logoutReq);

        // Unlike the login check, the failure message appends the response's error condition.
        ContractValidation.Conditions.ShouldBeTrue(response.Response.IsValid, "Logout failed. " + response.Response.ErrorCondition);
        Logger.Info($"{nameof(AydenLoginService)}.{nameof(Logout)}:: Logout result - {response.Response.Result}");
        _loginStateMonitor.SetLoggedOut();
    }
}
