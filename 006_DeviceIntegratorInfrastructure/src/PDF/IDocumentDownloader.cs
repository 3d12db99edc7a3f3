namespace DeviceIntegrator.Infrastructure.PDF
{
    /// <summary>
    /// Gives the document's bytes, or null when the download fails.
    /// </summary>
    public interface IDocumentDownloader
    {
        byte[] Get(long documentId);
    }
}
