namespace DeviceIntegrator.Infrastructure.Wrappers
{
    public interface ISystemPrinterProvider
    {
        /// <summary>
        /// Gives the installed printer names, or a default when they cannot be read.
        /// </summary>
        string[] TryGetAllInstalledPrintersOrDefault();
    }
}
