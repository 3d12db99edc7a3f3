/*
 * Extracts a card number from a reader's read reply. If the ASCII reply starts with the fixed
 * prefix, the text between the prefix and the one-byte end pattern is parsed as hexadecimal and
 * returned in decimal. For example, "1A" becomes "26". A reply without the prefix, or a blank
 * value, yields a CardNumber whose Value is null. Any exception yields null plus the error
 * message.
 */
using System;
using System.Globalization;
using System.Text;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Mifare;

[Dependency]
public sealed class ReadCardResponseParser : IReadCardResponseParser
{
    private readonly byte[] ReadCardSuccessResponsePatternStart = new byte[]{0x02, 0x45, 0x30, 0x30, 0x31, 0x30, 0x30, 0x33, 0x30, 0x30};
    private readonly byte[] ReadCardSuccessResponsePatternEnd = new byte[]{0x03};

    public Result<CardNumber> Parse(byte[] response)
    {
        try
        {
            string? resultString = null;

            var patternStartString = Encoding.ASCII.GetString(ReadCardSuccessResponsePatternStart);
            var responseString = Encoding.ASCII.GetString(response);
            if (responseString.StartsWith(patternStartString))
            {
                var patternEndString = Encoding.ASCII.GetString(ReadCardSuccessResponsePatternEnd);
                // Example: a 20-character reply gives 20 - (10 + 1) = 9 characters. A 10-character
                // reply gives -1, which makes Substring throw, and the catch turns that into an
                // error result.
                var cardNumberLength = responseString.Length - (patternStartString.Length + patternEndString.Length);
                var value = responseString.Substring(patternStartString.Length - 1, cardNumberLength);
                // The hex text is parsed as a long, so a value too long for 64 bits throws
                // OverflowException and lands in the catch.
                resultString = string.IsNullOrWhiteSpace(value) ? null : long.Parse(value, NumberStyles.HexNumber).ToString();
            }

            return new Result<CardNumber>(new CardNumber(resultString));
        }
        catch (Exception e)
        {
            return new Result<CardNumber>(new[]
                {
                    new ErrorMessage(e.Message)
                },
                new CardNumber(null));    
        }
    }
}

/// <summary>
/// Holds the parsed number; its Value is null when nothing was read, the value was blank, or
/// parsing failed.
/// </summary>
public sealed class CardNumber
{
    public CardNumber(string? value)
    {
        Value = value;
    }
        
    public string? Value { get; private set; }
}
