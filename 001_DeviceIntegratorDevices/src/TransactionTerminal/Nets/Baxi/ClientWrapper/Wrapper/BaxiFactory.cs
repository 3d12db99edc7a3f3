/*
 * Chooses which IBaxi implementation the client talks to, based on the configured implementation
 * provider. Only an exact, case-sensitive match with "NetsTransactionTerminal" builds a
 * BaxiWrapper given the configured host IP address; any other value, including null, yields a
 * BaxiNullObjectWrapper.
 */
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Wrapper;

[Dependency]
public class BaxiFactory : IBaxiFactory
{
    private readonly IBaseTerminalSettings _settings;
    private readonly IBaxiNetsTerminalSettings _baxiNetsTerminalSettings;
    public BaxiFactory(IBaseTerminalSettings settings, IBaxiNetsTerminalSettings baxiNetsTerminalSettings)
    {
        _settings = settings;
        _baxiNetsTerminalSettings = baxiNetsTerminalSettings;
    }

    public IBaxi Create()
    {
        return _settings.ImplementationProvider == "NetsTransactionTerminal"
            ? new BaxiWrapper {HostIpAddress = _baxiNetsTerminalSettings.HostIpAddress}
            : new BaxiNullObjectWrapper();
    }
}
