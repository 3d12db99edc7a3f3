/*
 * Supplies the Kasikorn terminal's serial-port connection provider. It is marked with the
 * Dependency attribute and adds nothing to its base beyond passing the application-exit
 * cancellation token manager through.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn;

[Dependency]
public sealed class KasikornConnectionProvider : SerialPortConnectionProvider, IKasikornConnectionProvider
{
    public KasikornConnectionProvider(Quaratro.Common.IApplicationExitCancellationTokenManager applicationExitsCancellationTokenManager)
        : base(applicationExitsCancellationTokenManager)
    {
    }
}
