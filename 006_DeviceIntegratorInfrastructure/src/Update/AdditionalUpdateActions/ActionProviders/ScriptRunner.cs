/*
 * Starts the given script or program through the process manager, using the name as the file to
 * run with no arguments.
 */
using DeviceIntegrator.Infrastructure.Wrappers.Process;

namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions.ActionProviders
{
    public sealed class ScriptRunner : IScriptRunner
    {
        private readonly IProcessManager _processManager = new ProcessManager();

        public void Run(string scriptName)
        {
            _processManager.Create(new System.Diagnostics.ProcessStartInfo(scriptName));
        }
    }
}
