namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions.ActionProviders
{
    public interface IDllRegistrator
    {
        /// <summary>
        /// Registers the DLL found at dllPath.
        /// </summary>
        void RegisterRegSrv(string dllPath);
    }
}
