/*
 * Runs FiscalWire as a one-off process when no resident instance is running. It launches the
 * configured executable with the command and answer paths and waits up to the configured timeout.
 * It then parses the answer file into the printer serial number. Once past the executable check,
 * parse errors and any exception are collected into the result rather than thrown, and the answer
 * file is handed to the archiver whatever the outcome.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.ResponseParsers;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using DeviceIntegrator.Infrastructure.Wrappers.Process;
using NLog;
using System;
using System.IO.Abstractions;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.Connection;

[Dependency]
public sealed class NonResidentModeFiscalWireConnectionStrategy : IFiscalWireConnectionStrategy
{
    private readonly IProcessManager _processManager;
    private readonly IFiscalWireResponseTxtParser _fiscalWireResponseParser;
    private readonly IFiscalWireNonResidentSettings _fiscalWireNonResidentSettings;
    private readonly IAnswerFileArchiver _answerFileArchiver;
    private readonly IFileSystem _fileSystem;
    private readonly IOperatingSystemDetector _operatingSystemDetector;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public NonResidentModeFiscalWireConnectionStrategy
    (
        IProcessManager processManager,
        IFiscalWireResponseTxtParser fiscalWireResponseParser,
        IFiscalWireNonResidentSettings fiscalWireNonResidentSettings,
        IAnswerFileArchiver answerFileArchiver,
        IFileSystem fileSystem,
        IOperatingSystemDetector operatingSystemDetector
    )
    {
        _processManager = processManager;
        _fiscalWireResponseParser = fiscalWireResponseParser;
        _fiscalWireNonResidentSettings = fiscalWireNonResidentSettings;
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
        // version is not running, which is the exact inverse of the resident strategy's check.
        return _operatingSystemDetector.IsWindows10() ? !_processManager.IsProcessRunning("fiscalwire_win10") : !_processManager.IsProcessRunning("fiscalwire");
    }

    public Result<FiscalWirePrintStatus> Use(string commandPath, AnswerFileLocation answerLocation)
    {
        Logger.Info(FormattableString.Invariant($"{nameof(NonResidentModeFiscalWireConnectionStrategy)}.{nameof(Use)}:: Nonresidental mode in use."));

        // This check sits outside the try, so nothing it raises is caught or logged here and no
        // archiving follows.
        ContractValidation.Validate(() => _fileSystem.File.Exists(_fiscalWireNonResidentSettings.FiscalWireExecutable),
            $"I cannot find FiscalWire in current location: [{_fiscalWireNonResidentSettings.FiscalWireExecutable}] please set proper location in settings");

        var answerFilePath = answerLocation.BuildPath();
        var result = new Result<FiscalWirePrintStatus>(outcome: null);
        try
        {
            // A wildcard answer name is made concrete so the process writes to, and the parser
            // reads, one file. For example, a built path "ans*.txt" becomes "ansnow.txt".
            if (answerLocation.IsWildcard)
            {
                answerFilePath = answerFilePath.Replace("*", "now");
            }
            
            // The setting is in seconds, so 30 becomes 30000 ms; the int cast drops any fraction
            // of a millisecond.
            var waitForExitInMilliseconds = (int) TimeSpan.FromSeconds(_fiscalWireNonResidentSettings.AnswerWaitTimeout).TotalMilliseconds;
            // Whether the wait ended by exit or by timeout is not checked here. If no answer file
            // exists yet, the parser reports that as an error.
            _processManager.Create(_fiscalWireNonResidentSettings.FiscalWireExecutable, " ", commandPath, answerFilePath).WaitForExit(waitForExitInMilliseconds);
            var responseParser = _fiscalWireResponseParser.Parse(answerFilePath);
            result.AddErrors(responseParser.Errors);
            
            // Outcome is set only when the parser added no errors; otherwise it stays null and the
            // errors carry the failure.
            if (result.IsValid)
            {
                result.Outcome = new FiscalWirePrintStatus(new FilePath(answerFilePath, _fileSystem), responseParser.Outcome);    
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"{nameof(NonResidentModeFiscalWireConnectionStrategy)}.{nameof(Use)}.");
            result.AddError(ex.Message);
        }
        finally
        {
            // This runs after an exception too, so the answer path is archived on every path
            // through the try.
            _answerFileArchiver.ArchiveFile(answerFilePath);
        }
        
        return result;
    }
}
