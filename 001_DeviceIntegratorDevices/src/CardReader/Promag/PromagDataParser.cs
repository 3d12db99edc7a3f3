/*
 * Reads one card frame from a serial port and turns it into a card number string according to the
 * configured CardNumberFormat. The frame is read as ASCII hex digits. Two formats keep the digit
 * order and two reverse it pair by pair. The Decimal variants then parse the hex into a long and
 * return it in decimal.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using ILogger = NLog.ILogger;

namespace DeviceIntegrator.Devices.CardReader.Promag;

[Dependency]
public class PromagDataParser : IPromagDataParser
{
    private static readonly ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
    private readonly IPromagSettings _settings;

    public PromagDataParser(IPromagSettings settings)
    {
        _settings = settings;
    }

    public string ReadCardNumber(ISerialPort serialPort)
    {
        var readBuffer = new byte[50];

        // The pause lets more of the frame arrive before the single Read call. Only the first
        // CardLength bytes are used, so CardLength must not exceed 50.
        Thread.Sleep(200);

        serialPort.Read(readBuffer, 0, 50);
        var cardLength = _settings.CardLength;
        var cardData = new byte[cardLength];
        Array.Copy(readBuffer, cardData, cardLength);

        var cardNumber = GetCardNumberBasedOnType(cardData);

        Logger.Info("Received card number: {CardNumber}", cardNumber);

        return cardNumber;
    }

    private string GetCardNumberBasedOnType(byte[] array)
    {
        // The Reversed formats go to GetCardNumber, which keeps the received order, while Hex and
        // Decimal go to GetReversedCardNumber, which swaps it.
        return _settings.CardNumberFormat switch
        {
            CardType.ReversedHex or CardType.ReversedDecimal => GetCardNumber(array),
            CardType.Hex or CardType.Decimal => GetReversedCardNumber(array),
            _ => throw new Exception($"Invalid Card Type: {_settings.CardNumberFormat}"),
        };
    }

    private string GetCardNumber(byte[] array)
    {
        string hexNumber = Encoding.ASCII.GetString(array);

        CardType cardNumberFormat = _settings.CardNumberFormat;
        switch (cardNumberFormat)
        {
            case CardType.ReversedHex:
                return hexNumber;
            case CardType.ReversedDecimal:
                if (!long.TryParse(hexNumber, NumberStyles.HexNumber, null, out long decimalNumber))
                {
                    throw new Exception($"Cannot convert to decimal. Invalid hex number {hexNumber}.");
                }
                return decimalNumber.ToString();
            default:
                return null;
        }
    }

    private string GetReversedCardNumber(byte[] array)
    {
        string hexNumber = Encoding.ASCII.GetString(array);
        var reversedHexNumber = string.Empty;

        // ASCII decoding gives one character per byte, so array.Length matches the string. The
        // loop walks from the end two characters at a time: "A1B2C3" becomes "C3B2A1", which
        // Decimal turns into 12825249. With an odd length the first character is left alone, so
        // "1A2B3" becomes "B3A21".
        for (int i = array.Length - 1; i >= 0; i -= 2)
        {
            if (i - 1 < 0)
            {
                reversedHexNumber += $"{hexNumber[i]}";
                continue;
            }
            reversedHexNumber += $"{hexNumber[i - 1]}{hexNumber[i]}";
        }

        CardType cardNumberFormat = _settings.CardNumberFormat;
        switch (cardNumberFormat)
        {
            case CardType.Hex:
                return reversedHexNumber;
            case CardType.Decimal:
                if (!long.TryParse(reversedHexNumber, NumberStyles.HexNumber, null, out var decimalNumber))
                {
                    throw new Exception($"Cannot convert to decimal. Invalid hex number {reversedHexNumber}.");
                }
                return decimalNumber.ToString();
            default:
                return null;
        }
    }
}
