/*
 * Contract for a disposable endpoint that is handed an already-built host and starts it.
 */
using System;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using Microsoft.Extensions.Hosting;
using NLog;

namespace DeviceIntegrator
{
    public interface IWebEndpoint : IDisposable
    {
        void StartWebApp(IHost host);
    }
}
