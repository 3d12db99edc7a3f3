/*
 * Reads a FiscalWire answer text file line by line. For each line, the part before the first ';'
 * is split on commas into fields at the positions CommandStructure gives. Any line whose status is
 * not Ok makes the whole result invalid, yet the outcome is still set to the first line's serial
 * number. A missing file yields only an error, with no outcome.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.ResponseParsers;

[Dependency]
public sealed class FiscalWireResponseTxtParser : IFiscalWireResponseTxtParser
{
    private readonly IFileSystem _fileSystem;

    public FiscalWireResponseTxtParser(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }
    
    public Result<PrinterSerialNumber> Parse(string path)
    {
        var result = new Result<PrinterSerialNumber>(outcome: null);
        
        if (_fileSystem.File.Exists(path))
        {
            var commands = _fileSystem.File.ReadAllLines(path);
            // The capacity of 10 is only an initial size; the list grows for longer files.
            var commandResults = new List<CommandResult>(10);
            foreach (var command in commands)
            {
                var cmdType = FiscalWireCommands.Map(command);
                var cmdParams = command.Split(';').First().Split(',');
                var answerType = FiscalWireAnswer.Map(cmdParams[CommandStructure.Status.ToInt()]);
                // int.Parse throws on a non-numeric mode or index, and a line with too few fields
                // fails at the index. Neither case is caught here, so both reach the caller.
                commandResults.Add(new CommandResult
                (
                    cmdType,
                    answerType,
                    int.Parse(cmdParams[CommandStructure.Mode.ToInt()]),
                    int.Parse(cmdParams[CommandStructure.Index.ToInt()]),
                    new PrinterSerialNumber(cmdParams[CommandStructure.SerialNumber.ToInt()])
                ));
            }

            if (commandResults.Any(x => x.AnswerType != FiscalWireAnswer.Type.Ok))
            {
                result.AddError("Some error occur during command execution check FiscalWire logs for further investigation");
            }
            // An empty file produces no results, so the serial number falls back to a fixed value.
            result.Outcome = commandResults.FirstOrDefault()?.SerialNumber ?? new PrinterSerialNumber("000000");
            return result;
        }
        
        result.AddError($"File: [{path}] not extists");
        return result;
    }

    
    /// <summary>
    /// The members are declared in field order, so their values 0 to 4 match positions in the
    /// comma-separated part. For fields a,b,c,d,e, Mode reads b, SerialNumber c, Index d and Status
    /// e.
    /// </summary>
    private enum CommandStructure
    {
        CommandName,
        Mode,
        SerialNumber,
        Index,
        Status
    }
}
