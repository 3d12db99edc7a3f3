namespace DeviceIntegrator.Infrastructure.PDF
{
    public interface IPdfPrinter
    {
        /// <summary>
        /// Prints the file at filePath on printerName, using the reader at acrobatReaderPath.
        /// </summary>
        void Print(string filePath, string acrobatReaderPath, string printerName);
    }
}
