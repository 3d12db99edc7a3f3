/*
 * Starts a process manager asynchronously, given the application's exit token; it is disposed
 * asynchronously.
 */
using System.Threading;
using System;
using System.Threading.Tasks;

namespace DeviceIntegrator.Infrastructure
{
    public interface IMagneticCardUtilityProcessManager : IAsyncDisposable
    {
        Task StartAsync(CancellationToken applicationExitCancellationToken);
    }
}
