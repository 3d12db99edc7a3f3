/*
 * Reports whether the process runs as a console or as a service, based on the ApplicationHostType
 * given at construction. With the two defined values, exactly one check is true. A value cast from
 * an undefined number makes both false.
 */
namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    public enum ApplicationHostType
    {
        Console = 0,
        Service = 1
    }

    public interface IApplicationHost
    {
        bool IsService();

        bool IsConsole();
    }

    public sealed class DiApplicationHost : IApplicationHost
    {
        private readonly ApplicationHostType _hostType;

        public DiApplicationHost(ApplicationHostType hostType)
        {
            _hostType = hostType;
        }

        public bool IsService() => _hostType == ApplicationHostType.Service;

        public bool IsConsole() => _hostType == ApplicationHostType.Console;
    }
}
