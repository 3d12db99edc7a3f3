/*
 * Moves answer files into the archive directory set in settings, creating that directory first
 * when it is absent. One method archives a single file and the other archives every file directly
 * under a source directory, using the same rule for both. A file keeps its name unless a file of
 * that name is already archived. In that case the name gets a prefix of the current time as a
 * Windows file time.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

using System.IO.Abstractions;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;

[Dependency]
public class AnswerFileArchiver : IAnswerFileArchiver
{
    private readonly IAnswerFileArchiverSettings _answerFileArchiverSettings;
    private readonly IFileSystem _fileSystem;
    private readonly ITime _time;

    public AnswerFileArchiver(
        IAnswerFileArchiverSettings answerFileArchiverSettings,
        IFileSystem fileSystem,
        ITime time)
    {
        _answerFileArchiverSettings = answerFileArchiverSettings;
        _fileSystem = fileSystem;
        _time = time;
    }

    public void ArchiveFile(string answerPath)
    {
        // The archive directory is created on demand, so a first run needs no prior setup.
        if (!_fileSystem.Directory.Exists(_answerFileArchiverSettings.AnswerFileArchiveDirectory))
        {
            _fileSystem.Directory.CreateDirectory(_answerFileArchiverSettings.AnswerFileArchiveDirectory);
        }
        var fileName = _fileSystem.Path.GetFileName(answerPath);
        var destinationFileName = _fileSystem.Path.Combine(_answerFileArchiverSettings.AnswerFileArchiveDirectory, fileName);

        // A name clash is checked only once, e.g. an existing "a.txt" makes the new one
        // "<filetime>_a.txt"; the prefixed name is not checked again.
        var destinationFileExists = _fileSystem.File.Exists(destinationFileName);

        _fileSystem.File.Move(answerPath, destinationFileExists
            ? _fileSystem.Path.Combine(_answerFileArchiverSettings.AnswerFileArchiveDirectory, $"{_time.Now().ToFileTime()}_{fileName}")
            : _fileSystem.Path.Combine(_answerFileArchiverSettings.AnswerFileArchiveDirectory, fileName));
    }

    public void ArchiveAllFiles(string sourceDirectory)
    {
        if (!_fileSystem.Directory.Exists(_answerFileArchiverSettings.AnswerFileArchiveDirectory))
        {
            _fileSystem.Directory.CreateDirectory(_answerFileArchiverSettings.AnswerFileArchiveDirectory);
        }
        // Only files directly in the source directory are moved; subdirectories are not searched.
        foreach (var path in _fileSystem.Directory.EnumerateFiles(sourceDirectory))
        {
            var fileName = _fileSystem.Path.GetFileName(path);
            var destinationFileName = _fileSystem.Path.Combine(_answerFileArchiverSettings.AnswerFileArchiveDirectory, fileName);

            var destinationFileExists = _fileSystem.File.Exists(destinationFileName);

            _fileSystem.File.Move(path, destinationFileExists
                ? _fileSystem.Path.Combine(_answerFileArchiverSettings.AnswerFileArchiveDirectory, $"{_time.Now().ToFileTime()}_{fileName}")
                : _fileSystem.Path.Combine(_answerFileArchiverSettings.AnswerFileArchiveDirectory, fileName));
        }
    }
}
