/*
 * Archives a single answer file, or all files in a directory.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

public interface IAnswerFileArchiver
{
    void ArchiveFile(string answerPath);
    void ArchiveAllFiles(string sourceDirectory);
}
