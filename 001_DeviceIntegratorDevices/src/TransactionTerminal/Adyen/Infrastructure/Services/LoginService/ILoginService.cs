/*
 * Contract for logging the Adyen terminal session in and out.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.LoginService;

public interface ILoginService
{
    void Login();
    void Logout();
}
