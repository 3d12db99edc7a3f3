/*
 * Reads one text line from the port, keeps its letters and digits, reads them as hexadecimal and
 * returns the value in decimal, sized to the configured length. An empty result is returned as is,
 * and an unparsable one throws.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;
using System;
using System.Globalization;
using System.Linq;

namespace DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;

[Dependency]
public sealed class HexWithEOLModeUnicardDataParser : IUnicardDataParserStrategy
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IUnicardReaderSettings _settings;

    public HexWithEOLModeUnicardDataParser(IUnicardReaderSettings settings)
    {
        _settings = settings;
    }

    public bool IsStrategyUsed(CodingMode mode)
    {
        return mode == CodingMode.HexWithEOL;
    }

    public string ParseData(ISerialPort port)
    {
        // Filtering drops separators and control characters, but non-hex letters stay and make the
        // conversion below fail.
        string data = new string(port
            .ReadLine()
            .Trim()
            .Where(char.IsLetterOrDigit)
            .ToArray());

        
        Logger.Info("HexWithEOLModeUnicardDataParser" +
                    nameof(ParseData) + ":: Card number: " + data);
        if (string.IsNullOrWhiteSpace(data))
        {
            return data;
        }

        try
        {
            
            // E.g. "1A2B" becomes "6699". More than 16 hex digits overflow Int64 and land in the
            // catch.
            data = Convert.ToInt64(data, 16).ToString(CultureInfo.InvariantCulture);
            Logger.Info("HexWithEOLModeUnicardDataParser" +
                        nameof(ParseData) + "::Card number after conv from hex: " +
                        data);
        }
        catch (Exception ex)
        {
            Logger.Info("HexWithEOLModeUnicardDataParser" +
                        nameof(ParseData) + "::Cannot parse hex of card for HexWithEOL: " + data);
            // The original exception is kept as the inner exception, so the cause survives the
            // rethrow.
            throw new Exception("HexWithEOLModeUnicardDataParser" +
                                nameof(ParseData) + "::Cannot parse hex of card for HexWithEOL: "
                                + data, ex);
        }


        // UnicardLengthDecoded wins when it is non-zero: shorter numbers are left-padded with
        // zeros and longer ones keep their rightmost digits, so "6699" with 3 becomes "699".
        // Otherwise UnicardLength only pads.
        if (_settings.UnicardLengthDecoded != 0)
        {
            if (data.Length <= _settings.UnicardLengthDecoded)
                data = data.PadLeft(_settings.UnicardLengthDecoded, '0');
            else
            {
                Logger.Info("HexWithEOLModeUnicardDataParser" + nameof(ParseData) + "::" +
                            "Card number will be cut ...");
                data = data.Substring(data.Length - _settings.UnicardLengthDecoded,
                    _settings.UnicardLengthDecoded);
            }
        }
        else if (_settings.UnicardLength != 0)
            data = data.PadLeft(_settings.UnicardLength, '0');

        Logger.Info("HexWithEOLModeUnicardDataParser" +
                    nameof(ParseData) + "::" + "Card number decoded: " + data);
        return data;
    }
}
