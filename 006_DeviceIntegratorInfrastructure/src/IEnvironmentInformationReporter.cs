/*
 * Starts environment reporting asynchronously; disposing it ends the reporter.
 */
using System;
using System.Threading.Tasks;

namespace DeviceIntegrator.Infrastructure
{
    public interface IEnvironmentInformationReporter : IDisposable
    {
        Task StartAsync();
    }
}
