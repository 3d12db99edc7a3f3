/*
 * Talks to an already running FiscalWire instance without launching anything. It polls the answer
 * directory every 500 ms for a file matching the expected name, until one appears or the
 * configured timeout elapses. It takes the newest match by creation time and parses it into the
 * printer serial number. Parse errors and exceptions become result errors, and a found answer file
 * is archived after parsing. When no answer arrives in time, the result holds an error naming the
 * expected path.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.ResponseParsers;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers.Process;
using System;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.Connection;

[Dependency]
public sealed class ResidentModeFiscalWireConnectionStrategy : IFiscalWireConnectionStrategy
{
    private readonly IProcessManager _processManager;
    private readonly IFiscalWireResponseTxtParser _fiscalWireResponseParser;
    private readonly IFiscalWireResidentSettings _fiscalWireResidentSettings;
    private readonly IAnswerFileArchiver _answerFileArchiver;
    private readonly IFileSystem _fileSystem;
    private readonly IOperatingSystemDetector _operatingSystemDetector;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    
    public ResidentModeFiscalWireConnectionStrategy
    (
        IProcessManager processManager,
        IFiscalWireResponseTxtParser fiscalWireResponseParser,
        IFiscalWireResidentSettings fiscalWireResidentSettings,
        IAnswerFileArchiver answerFileArchiver,
        IFileSystem fileSystem,
        IOperatingSystemDetector operatingSystemDetector
    )
    {
        _processManager = processManager;
        _fiscalWireResponseParser = fiscalWireResponseParser;
        _fiscalWireResidentSettings = fiscalWireResidentSettings;
        _answerFileArchiver = answerFileArchiver;
        _fileSystem = fileSystem;
        _operatingSystemDetector = operatingSystemDetector;
    }
    
    /// <summary>
    /// When set, CanBeUsed returns true without looking at running processes.
    /// </summary>
    public bool Force { get; set; }
    
    public bool CanBeUsed()
    {
        if (Force)
        {
            return true;
        }
        
        // This strategy is usable only while the FiscalWire process for the detected Windows
        // version is running.
        return _operatingSystemDetector.IsWindows10() ? _processManager.IsProcessRunning("fiscalwire_win10") : _processManager.IsProcessRunning("fiscalwire");
    }
    
    public Result<FiscalWirePrintStatus> Use(string commandPath, AnswerFileLocation answerLocation)
    {
        Logger.Info(FormattableString.Invariant($"{nameof(ResidentModeFiscalWireConnectionStrategy)}.{nameof(Use)}:: Residental mode in use."));
        var result = new Result<FiscalWirePrintStatus>(outcome: null);
        try
        {
            // The token source cancels after the same timeout that bounds the Wait below. It is
            // disposed when the try block exits.
            using var cancelTokenCheck = new CancellationTokenSource();
            cancelTokenCheck.CancelAfter(TimeSpan.FromSeconds(_fiscalWireResidentSettings.AnswerWaitTimeout));
            var ct = cancelTokenCheck.Token;
            var task = Task.Factory.StartNew(() =>
            {
                // AnswerFileName is passed as a search pattern, so it may contain wildcards and
                // match several files.
                while (!_fileSystem.Directory.EnumerateFiles(answerLocation.AnswerFileDirectory, answerLocation.AnswerFileName).Any())
                {
                    Thread.Sleep(500);
                }

                // When several files match, the one created latest is parsed. The directory is
                // enumerated a second time here, so the chosen file may differ from the one that
                // ended the loop.
                var createdAnswerFile = _fileSystem.Directory.EnumerateFiles(answerLocation.AnswerFileDirectory, answerLocation.AnswerFileName).OrderByDescending(x => _fileSystem.File.GetCreationTime(x)).First();
                return createdAnswerFile;
            }, ct);
            
            // Wait returns after at most the timeout. If the task faulted, for example because the
            // directory is missing, or was cancelled before starting, Wait throws an
            // AggregateException that the outer catch handles.
            task.Wait(TimeSpan.FromSeconds(_fiscalWireResidentSettings.AnswerWaitTimeout));
            var answerPath = string.Empty;
            // On timeout the task is still polling, IsCompleted is false and answerPath stays
            // empty, which leads to the error branch below.
            if (!task.IsCanceled && task.IsCompleted)
            {
                answerPath = task.Result;
            }
            
            // An empty path means no answer file was found in time.
            if (!string.IsNullOrWhiteSpace(answerPath))
            {
                try
                {
                    var responseParser = _fiscalWireResponseParser.Parse(answerPath);
                    result.AddErrors(responseParser.Errors);
                    // Outcome is set only when the parser added no errors.
                    if (result.IsValid)
                    {
                        result.Outcome = new FiscalWirePrintStatus(new FilePath(answerPath, _fileSystem), responseParser.Outcome);    
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"{nameof(ResidentModeFiscalWireConnectionStrategy)}.{nameof(Use)}.");
                    result.AddError(ex.Message);
                }
                finally
                {
                    // The answer file is archived even when parsing throws, but only once a file
                    // was actually found.
                    _answerFileArchiver.ArchiveFile(answerPath);
                }
            }
            else
            {
                result.AddError($"Cannot file specified with widlcard [{answerLocation.BuildPath()}]");
            }
        }
        catch (AggregateException e)
        {
            if (e.InnerExceptions.Any())
            {
                foreach (var outerException in e.InnerExceptions)
                {
                    result.AddError(outerException.Message);
                    Logger.Error(outerException, $"{nameof(ResidentModeFiscalWireConnectionStrategy)}.{nameof(Use)}:: {outerException.Message}");
                }
            }
            else
            {
                result.AddError(e.Message);
                Logger.Error(e, $"{nameof(ResidentModeFiscalWireConnectionStrategy)}.{nameof(Use)}:: {e.Message}");
            }
        }
        
        return result;
    }
}
