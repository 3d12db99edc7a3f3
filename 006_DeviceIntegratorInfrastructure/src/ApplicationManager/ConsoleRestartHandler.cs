/*
 * Restart handler for console mode. CanBeUsed is true only when the host type is Console. Handle
 * cannot restart a console process, so it only logs a warning that the application must be
 * restarted by hand.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    [Dependency]
    public sealed class ConsoleRestartHandler : IRestartHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IApplicationHost _applicationHost;

        public ConsoleRestartHandler(IApplicationHost applicationHost)
        {
            _applicationHost = applicationHost;
        }

        public bool CanBeUsed() => _applicationHost.IsConsole();

        public void Handle()
        {
            Logger.Warn("DeviceIntegrator in console mode is unrestartable, please restart the app manually");
        }
    }
}
