/*
 * Archives the printer driver's leftover file pairs and then zips the archive by day.
 * MoveFilesToArchive pairs each result_*.tmp in ExecPath with the command_*.txt of the same
 * suffix, copies both into the ArchiveFile subfolder and deletes the originals. CompressFiles
 * reads only that subfolder, so files moved by an earlier MoveFilesToArchive call are included
 * once their last-write day has passed. Both methods read ExecPath and ArchiveFile from the shared
 * settings and go through IFileSystem, except for the zip writing.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd;

public class ChdPrinterCleaner
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly ChdPrinterSettings _chdPrinterSettings;
    private readonly IFileSystem _fileSystem;

    private string ChdPrinterPath => _chdPrinterSettings.ExecPath;
    private string ArchiveFile => _chdPrinterSettings.ArchiveFile;

    public ChdPrinterCleaner(ChdPrinterSettings chdPrinterSettings, IFileSystem fileSystem)
    {
        Logger.Debug("CHdPrinter: cleaner initialization");
        _chdPrinterSettings = chdPrinterSettings;
        _fileSystem = fileSystem;
    }

    public void MoveFilesToArchive()
    {
        // Returns full paths, and the pattern accepts any extension; the regex below filters to
        // .tmp.
        var files = _fileSystem.Directory.GetFiles(ChdPrinterPath, "result_*");
        // Runs against the full path and lazily stops at the first ".tmp". For example,
        // "C:\chd\result_42.tmp" matches "result_42.tmp", which later becomes "command_42.txt". A
        // file such as result_42.log gives no match and stays in place.
        var regex = new Regex(@"result_(.*?)\.tmp");

        //prepare archive directory
        if (!_fileSystem.Directory.Exists($@"{_fileSystem.Path.Combine(ChdPrinterPath, ArchiveFile)}"))
            _fileSystem.Directory.CreateDirectory($@"{_fileSystem.Path.Combine(ChdPrinterPath, ArchiveFile)}");

        Logger.Info("Przeniesienie pozostałych plików komand do katalogu archiwum.");
        foreach (var f in files)
        {
            var m = regex.Matches(f);
            if (m.Count > 0)
            {
                var commandFile = m[0].Value.Replace("result_", "command_").Replace(".tmp", ".txt");
                // A result file with no matching command file is left in ExecPath.
                if (_fileSystem.File.Exists(_fileSystem.Path.Combine(ChdPrinterPath, commandFile)))
                {
                    Logger.Info("Przenoszenie " + commandFile + " i " + _fileSystem.Path.GetFileName(f) + " do archiwum");
                    // A file whose name already exists in the archive is not copied again; any other
                    // copy error keeps both sources in ExecPath for a later run.
                    try
                    {
                        // Each copy is skipped when an archive file of that name already exists,
                        // so a rerun after a partial copy does not throw on the existing file.
                        if (!_fileSystem.File.Exists(_fileSystem.Path.Combine(ChdPrinterPath, ArchiveFile, commandFile)))
                            _fileSystem.File.Copy($@"{_fileSystem.Path.Combine(ChdPrinterPath, commandFile)}",
                                $@"{_fileSystem.Path.Combine(ChdPrinterPath, ArchiveFile, commandFile)}");
                        if (!_fileSystem.File.Exists(_fileSystem.Path.Combine(ChdPrinterPath, ArchiveFile, _fileSystem.Path.GetFileName(f))))
                            _fileSystem.File.Copy($@"{f}",
                                _fileSystem.Path.Combine(ChdPrinterPath, ArchiveFile, _fileSystem.Path.GetFileName(f)));
                    }
                    catch (IOException e)
                    {
                        Logger.Error(e, "Nie udało się skopiować " + commandFile + " i " + _fileSystem.Path.GetFileName(f) + " do archiwum");
                        // Skipping the deletes keeps both sources in ExecPath.
                        continue;
                    }
                   
                    // Deletion runs only once both files are present in the archive.
                    _fileSystem.File.Delete($@"{_fileSystem.Path.Combine(ChdPrinterPath, commandFile)}");
                    _fileSystem.File.Delete(f);
                }
            }
        }
    }

    public void CompressFiles()
    {
        // Lists only top-level files, and this includes earlier zips.
        var files = _fileSystem.Directory.GetFiles($@"{_fileSystem.Path.Combine(ChdPrinterPath, ArchiveFile)}");
        var filesByDay = new Dictionary<DateTime, List<string>>();
        foreach (var file in files)
        {
            // The check is case-sensitive, so a ".ZIP" file would be grouped and zipped again.
            if (!file.EndsWith(".zip"))
            {
                var dt = _fileSystem.File.GetLastWriteTime(file);
                // Files last written today are excluded, so the current day's group is never
                // zipped while it can still grow. GetLastWriteTime and Today are both local time.
                if (dt < DateTime.Today)
                {
                    if (!filesByDay.ContainsKey(dt.Date))
                        filesByDay.Add(dt.Date, new List<string>());
                    filesByDay[dt.Date].Add(file);
                }
            }
        }

        foreach (var pair in filesByDay)
        {
            if (pair.Value.Any())
            {
                // The zip name uses the current culture's short date, so its format depends on
                // machine settings. Slashes are replaced so Combine does not treat them as
                // folders.
                var dateName = pair.Key.ToShortDateString().Replace('/', '-').Replace('\\', '-');
                var archivePath = _fileSystem.Path.Combine(ChdPrinterPath, ArchiveFile, dateName + ".zip");
                Logger.Info("Tworzenie archiwum paragonów: " + archivePath);
                var i = 1;
                // If the name is already taken, _1, _2 and so on are tried. For example, when both
                // "<date>.zip" and "<date>_1.zip" exist, the new zip becomes "<date>_2.zip".
                while (_fileSystem.File.Exists(archivePath))
                {
                    archivePath = _fileSystem.Path.Combine(ChdPrinterPath, ArchiveFile, dateName + "_" + i + ".zip");
                    i++;
                }

                // ZipFile.Create and Add work on real disk paths, not through IFileSystem.
                using (var zip = ZipFile.Create(archivePath))
                {
                    // Entries are written when CommitUpdate runs. Each entry is stored under its
                    // bare file name, with no folder.
                    zip.BeginUpdate();

                    foreach (var file in pair.Value)
                        zip.Add(file, _fileSystem.Path.GetFileName(file));

                    zip.CommitUpdate();
                    zip.Close();
                }

                // Sources are deleted only after the zip has been committed. An exception from the
                // zip code propagates out of the method and leaves them in place.
                foreach (var file in pair.Value)
                    _fileSystem.File.Delete($@"{file}");

                Logger.Info("Grupa plików z dnia: " + pair.Key.ToShortDateString() + " została zarchiwizowana.");
            }
        }
    }

}
