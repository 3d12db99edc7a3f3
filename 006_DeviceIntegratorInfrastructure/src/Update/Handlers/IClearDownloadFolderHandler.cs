namespace DeviceIntegrator.Infrastructure.Update.Handlers
{
    public interface IClearDownloadFolderHandler
    {
        /// <summary>
        /// Clears the download folder under updateDirectory for newVersion.
        /// </summary>
        void Handle(string updateDirectory, string newVersion);
    }
}
