/*
 * Works out where an answer file is expected by filling placeholders in the naming pattern from
 * settings. The file placeholder becomes the command file name, and the date placeholder becomes
 * the current time in the configured date format. The time placeholder becomes '*', which turns
 * the name into a wildcard, and the result is paired with the output directory. The location
 * object reports whether its name holds a wildcard and builds the combined path.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;

public class AnswerFileLocation
{
    public string AnswerFileDirectory { get; }
    public string AnswerFileName { get; }
    /// <summary>
    /// True whenever the name holds '*', e.g. after the time placeholder has been filled.
    /// </summary>
    public bool IsWildcard => AnswerFileName.Contains("*");

    public AnswerFileLocation(string answerFileDirectory, string answerFileName)
    {
        AnswerFileDirectory = answerFileDirectory;
        AnswerFileName = answerFileName;
    }

    public string BuildPath()
    {
        return System.IO.Path.Combine(AnswerFileDirectory, AnswerFileName);
    }
}

public static class FiscalWireFileNameVariables
{
    public const string FILE = "%%file%%";
    public const string DATE = "%%date%%";
    public const string TIME = "%%time%%";

    /// <summary>
    /// Replaces every occurrence of the variable; a pattern without it comes back unchanged.
    /// </summary>
    public static string ReplaceIfExist(string pattern, string variable, string replacement)
    {
        return !pattern.Contains(variable) ? pattern : pattern.Replace(variable, replacement);
    }
}

[Dependency]
public sealed class AnswerFilePathBuilder : IAnswerFilePathBuilder
{
    private readonly IAnswerFileLocatorSettings _answerFileLocatorSettings;
    private readonly ITime _time;

    public AnswerFilePathBuilder(IAnswerFileLocatorSettings answerFileLocatorSettings, ITime time)
    {
        _answerFileLocatorSettings = answerFileLocatorSettings;
        _time = time;
    }

    /// <summary>
    /// E.g. pattern "%%file%%_%%date%%_%%time%%.ans" with command file "cmd" gives
    /// "cmd_&lt;formatted now&gt;_*.ans" in the configured output directory.
    /// </summary>
    public AnswerFileLocation BuildLocation()
    {
        // The clock is read once, so every date placeholder gets the same formatted text.
        var currentDateTimeString = _time.Now().ToString(_answerFileLocatorSettings.DateFormat);

        var answerFileName = _answerFileLocatorSettings.AnswerFileNamingPattern;
        answerFileName = FiscalWireFileNameVariables.ReplaceIfExist(
            answerFileName,
            FiscalWireFileNameVariables.FILE,
            _answerFileLocatorSettings.CommandFileName);
        answerFileName = FiscalWireFileNameVariables.ReplaceIfExist(
            answerFileName,
            FiscalWireFileNameVariables.DATE,
            currentDateTimeString);
        // The time part is filled with '*', so IsWildcard is true for any pattern that uses this
        // placeholder.
        answerFileName = FiscalWireFileNameVariables.ReplaceIfExist(
            answerFileName,
            FiscalWireFileNameVariables.TIME,
            "*");

        return new AnswerFileLocation(_answerFileLocatorSettings.AnswerDirectoryOutput, answerFileName);
    }
}
