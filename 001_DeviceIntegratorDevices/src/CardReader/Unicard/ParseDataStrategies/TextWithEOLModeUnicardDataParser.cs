/*
 * Reads one line as the card number, strips trailing whitespace and leading characters with codes
 * 2 and 3, then pads or cuts it to the configured length.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using DeviceIntegrator.Infrastructure.SerialPort;
using System;

namespace DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;

[Dependency]
public sealed class TextWithEOLModeUnicardDataParser : IUnicardDataParserStrategy
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IUnicardReaderSettings _settings;
    /// <summary>
    /// These are trimmed only from the start of the line, so such characters at the end stay in the
    /// number.
    /// </summary>
    private static readonly char[] TRIM_TRASH_CHARACTERS = new char[] {(char)2, (char)3};

    public TextWithEOLModeUnicardDataParser(IUnicardReaderSettings settings)
    {
        _settings = settings;
    }

    public bool IsStrategyUsed(CodingMode mode)
    {
        return mode == CodingMode.TextWithEOL;
    }

    public string ParseData(ISerialPort port)
    {
        string data = port.ReadLine().TrimEnd();
        
        data = data.TrimStart(TRIM_TRASH_CHARACTERS);

        Logger.Info($"{nameof(TextWithEOLModeUnicardDataParser)}.{nameof(ParseData)}:: Card number: {data}");
        
        // A line that is empty after trimming is returned as is, and UnicardReader then drops it.
        if (string.IsNullOrWhiteSpace(data))
        {
            return data;
        }

        // With UnicardLengthDecoded at 6, "12345678" keeps its last six characters, "345678", and
        // "123" becomes "000123". When it is 0, UnicardLength only pads.
        if (_settings.UnicardLengthDecoded != 0)
        {
            if (data.Length <= _settings.UnicardLengthDecoded)
                data = data.PadLeft(_settings.UnicardLengthDecoded, '0');
            else
            {
                Logger.Info($"{nameof(TextWithEOLModeUnicardDataParser)}.{nameof(ParseData)}::" +
                            "Card number will be cut ...");
                data = data.Substring(data.Length - _settings.UnicardLengthDecoded,
                    _settings.UnicardLengthDecoded);
            }
        }
        else if (_settings.UnicardLength != 0)
            data = data.PadLeft(_settings.UnicardLength, '0');

        Logger.Info($"{nameof(TextWithEOLModeUnicardDataParser)}.{nameof(ParseData)}::Card number decoded: {data}");

        return data;
    }
}
