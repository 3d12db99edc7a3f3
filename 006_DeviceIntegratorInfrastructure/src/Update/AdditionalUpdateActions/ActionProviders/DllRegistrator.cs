/*
 * Registers a COM DLL by starting regsvr32 from a fixed System32 path. Outer quotes are stripped
 * from the DLL path and one pair is added back, so a path with spaces stays a single argument.
 */
using DeviceIntegrator.Infrastructure.Wrappers.Process;

namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions.ActionProviders
{
    public class DllRegistrator : IDllRegistrator
    {
        private readonly IProcessManager _processManager = new ProcessManager();

        public void RegisterRegSrv(string dllPath)
        {
            _processManager.Create(new System.Diagnostics.ProcessStartInfo("C:\\Windows\\System32\\regsvr32.exe", "\"" + dllPath.Trim('"') + "\""));
        }
    }
}
