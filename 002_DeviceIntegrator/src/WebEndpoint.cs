/*
 * Starts a supplied generic host as the app's communication endpoint and logs the result instead
 * of throwing. StartWebApp opens an "Init" log-file scope, builds a wildcard address from the
 * station context's port and hands off to TryStart. TryStart keeps the host in _webApp, starts it
 * with the application-exit token and returns false on failure. The built address appears only in
 * log messages, so the host's own configuration decides where it listens. Dispose later releases
 * whatever host TryStart stored.
 */
using System;
using System.Net;
using System.Text;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using Microsoft.Extensions.Hosting;
using NLog;

namespace DeviceIntegrator
{
    public class WebEndpoint : IWebEndpoint
    {
        /// <summary>
        /// One static logger named after the class, shared by every instance.
        /// </summary>
        private static Logger Logger { get; } = LogManager.GetCurrentClassLogger();

        private readonly IStationContextProvider _stationContextProvider;
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;

        /// <summary>
        /// Null until TryStart runs; it is assigned before StartAsync, so Dispose still releases a
        /// host whose start-up threw.
        /// </summary>
        private IHost? _webApp;

        public WebEndpoint(IStationContextProvider stationContextProvider, IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager)
        {
            _stationContextProvider = stationContextProvider;
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
        }

        /// <summary>
        /// Every exception, including one from the station context lookup, is caught and logged, so
        /// callers cannot tell failure from success except through the logs.
        /// </summary>
        public void StartWebApp(IHost host)
        {
            using (LoggingManager.SetLogFileScope(LogFile.Init, "Init"))
            {
                try
                {
                    var stationContext = _stationContextProvider.Get();
                    var uri = "http://*:" + stationContext.Port;

                    Logger.Debug("Starting web endpoint server on {0}...", uri);

                    // TryStart has already logged the detailed cause, so this only adds a summary
                    // and skips the success message.
                    if (!TryStart(host, uri))
                    {
                        Logger.Error("Failed to establish the DI app comunication endpoint");
                        return;
                    }

                    Logger.Info("Started the DI communication endpoint.");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Exception occurred on starting the web endpoint server");
                }
            }
        }

        /// <summary>
        /// The url parameter is used only in the generic failure log; the host is started as
        /// configured.
        /// </summary>
        private bool TryStart(IHost host, string url)
        {
            try
            {
                // The scope name joins the prefix with the host's ToString() text.
                using (LoggingManager.SetActionScope("WebEndpoint::" + host))
                {
                    _webApp = host;
                    // Starts synchronously so start-up failures reach the handlers below, then runs
                    // until the application-exit token is cancelled; that wait is not awaited here.
                    var cancellationToken = _applicationExitCancellationTokenManager.GetCancellationToken();
                    _webApp.StartAsync(cancellationToken).GetAwaiter().GetResult();
                    _webApp.WaitForShutdownAsync(cancellationToken);
                }

                return true;
            }
            catch (HttpListenerException httpListenerException)
            {
                var message = new StringBuilder();
                message.AppendLine();
                message.AppendLine("Try running this commands in CMD (command prompt) with admin privileges:");
                message.AppendLine("    netsh http add urlacl url=http://*:5556/ user=EVERYONE");
                message.AppendLine("    netsh http add urlacl url=http://localhost:5556/ user=EVERYONE");
                message.AppendLine("    netsh http add urlacl url=http://127.0.0.1:5556/ user=EVERYONE");
                message.AppendLine("    netsh http add iplisten 127.0.0.1");
                message.AppendLine("On eg. POLISH Windows (OS) type 'WSZYSCY' instead of 'EVERYONE'.");
                message.AppendLine("Verify the fix by clicking");
                message.AppendLine("   C:\\Program Files (x86)\\VelvoLix\\DeviceIntegrator\\ping.bat");
                Logger.Error(httpListenerException, "Exception occurred on starting the app server SignalR edpoint. PosWeb will not be able to connect to DI. Hint: {0}", message.ToString());
                return false;
            }
            catch (Exception x)
            {
                Logger.Error(x, "Exception occurred on starting the SignalR endpoint on {0}", url);
                return false;
            }
        }

        /// <summary>
        /// Does nothing if TryStart was never reached, and logs instead of rethrowing errors raised
        /// while disposing the host.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Logger.Info("Disposing the web endpoint");
                _webApp?.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on disposing the web endpoint");
            }
        }
    }
}
