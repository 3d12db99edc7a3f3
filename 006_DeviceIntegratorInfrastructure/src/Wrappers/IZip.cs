namespace DeviceIntegrator.Infrastructure.Wrappers
{
    public interface IZip
    {
        /// <summary>
        /// Extracts the zip file at source into the destination folder.
        /// </summary>
        void ExtractZip(string source, string destination);
    }
}
