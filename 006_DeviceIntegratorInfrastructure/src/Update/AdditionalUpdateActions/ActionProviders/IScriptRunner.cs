namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions.ActionProviders
{
    public interface IScriptRunner
    {
        /// <summary>
        /// Runs the script with the given name.
        /// </summary>
        void Run(string scriptName);
    }
}
