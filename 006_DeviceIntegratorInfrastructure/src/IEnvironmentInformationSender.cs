/*
 * Sends one EnvironmentInformation snapshot asynchronously, taking a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DeviceIntegrator.Infrastructure
{
    public interface IEnvironmentInformationSender
    {
        Task SendEnvironmentInformationAsync(EnvironmentInformation environmentInformation, CancellationToken cancellationToken);
    }
}
