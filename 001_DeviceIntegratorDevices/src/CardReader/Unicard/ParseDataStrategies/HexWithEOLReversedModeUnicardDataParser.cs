/*
 * Works like the plain hex-line mode, but swaps the order of the two-digit groups before reading
 * the hex, so the last-sent byte becomes the most significant. It reads one line, keeps letters
 * and digits, reverses the groups, converts from base 16 to decimal, then pads or cuts to the
 * configured length.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;
using System;
using System.Globalization;
using System.Linq;

namespace DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;

[Dependency]
public sealed class HexWithEOLReversedModeUnicardDataParser : IUnicardDataParserStrategy
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IUnicardReaderSettings _settings;

    public HexWithEOLReversedModeUnicardDataParser(IUnicardReaderSettings settings)
    {
        _settings = settings;
    }

    public bool IsStrategyUsed(CodingMode mode)
    {
        return mode == CodingMode.HexWithEOLReversed;
    }

    public string ParseData(ISerialPort port)
    {
        string data = new string(port
            .ReadLine()
            .Trim()
            .Where(char.IsLetterOrDigit)
            .ToArray());



        Logger.Info(
            $"{nameof(HexWithEOLReversedModeUnicardDataParser)}.{nameof(ParseData)}::Card number: {data}");
        // A line that is empty or has no letters or digits returns empty, without conversion.
        if (string.IsNullOrWhiteSpace(data))
        {
            return data;
        }

        try
        {

            data = ReverseHex(data);
            Logger.Info(
                $"{nameof(HexWithEOLReversedModeUnicardDataParser)}.{nameof(ParseData)}:: Card number after reverse of hex: {data}");

            // E.g. "A1B2C3" is reversed to "C3B2A1", which gives 12825249. Non-hex letters or more
            // than 16 digits throw and are wrapped below.
            data = Convert.ToInt64(data, 16).ToString(CultureInfo.InvariantCulture);
            Logger.Info(
                $"{nameof(HexWithEOLReversedModeUnicardDataParser)}.{nameof(ParseData)}::Card number after conv from hex: {data}");
        }
        catch (Exception ex)
        {
            Logger.Info(
                $"{nameof(HexWithEOLReversedModeUnicardDataParser)}.{nameof(ParseData)}::Cannot parse hex of card for HexWithEOLReversed: {data}");
            throw new Exception(
                $"{nameof(HexWithEOLReversedModeUnicardDataParser)}.{nameof(ParseData)}::Cannot parse hex of card for HexWithEOLReversed: {data}",
                ex);
        }

        // With UnicardLengthDecoded at 6, "12825249" keeps its last six digits, "825249". When it
        // is 0, UnicardLength only left-pads.
        if (_settings.UnicardLengthDecoded != 0)
        {
            if (data.Length <= _settings.UnicardLengthDecoded)
                data = data.PadLeft(_settings.UnicardLengthDecoded, '0');
            else
            {
                Logger.Info($"{nameof(HexWithEOLReversedModeUnicardDataParser)}.{nameof(ParseData)}::" +
                            "Card number will be cut ...");
                data = data.Substring(data.Length - _settings.UnicardLengthDecoded,
                    _settings.UnicardLengthDecoded);
            }
        }
        else if (_settings.UnicardLength != 0)
            data = data.PadLeft(_settings.UnicardLength, '0');

        Logger.Info(
            $"{nameof(HexWithEOLReversedModeUnicardDataParser)}.{nameof(ParseData)}::" +
            $"Card number decoded: {data}");
        return data;
    }

    /// <summary>
    /// Reverses all characters, then swaps each adjacent pair back: "A1B2C3" goes to "3C2B1A", then
    /// to "C3B2A1". With an odd length the last character stays unswapped, so "1A2B3" gives
    /// "B3A21".
    /// </summary>
    private static string ReverseHex(string input)
    {
        var charArray = input.ToCharArray();
        Array.Reverse(charArray);

        for (var i = 0; i < charArray.Length - 1; i += 2)
        {
            (charArray[i], charArray[i + 1]) = (charArray[i + 1], charArray[i]);
        }
        return new string(charArray);
    }
}
