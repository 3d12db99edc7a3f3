/*
 * Hands a print job to an external reader process: Print builds the start info and passes it to
 * the injected process manager, which starts the process.
 */
using System.Diagnostics;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers.Process;

namespace DeviceIntegrator.Infrastructure.PDF
{
    /// <summary>
    /// Prints a PDF file through Acrobat Reader's "/t file printer" command line, without showing
    /// the reader window.
    /// </summary>
    [Dependency]
    public sealed class PdfPrinter : IPdfPrinter
    {
        private readonly IProcessManager _processManager;

        public PdfPrinter(IProcessManager processManager)
        {
            _processManager = processManager;
        }

        public void Print(string filePath, string acrobatReaderPath, string printerName)
        {
            // Both the file path and the printer name are wrapped in quotes, so a value containing
            // spaces stays one argument, e.g. "C:\My Docs\a.pdf" and "Front Desk".
            _processManager.Create(new ProcessStartInfo
            {
                FileName = acrobatReaderPath,
                Arguments = $"/t \"{filePath}\" \"{printerName}\"",
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false
            });
        }
    }
}
