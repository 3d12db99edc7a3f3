/*
 * Turns a terminal status reply into a TerminalStatusReadOutcome. On success the status token is
 * read as hexadecimal. When a message token is also present, the prompt sequence number comes from
 * its own token, and the message is split on commas into input limits, allowed characters, allowed
 * special characters and display text. Missing or empty fields fall back to zero, '\0', None or an
 * empty string. Without a message token only the status is kept, and on failure only function and
 * code.
 */
using System;
using System.Globalization;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses
{
    public sealed class TerminalStatusReadResponse : ResponseBase<TerminalStatusReadOutcome>
    {
        private const char MESSAGE_SEPARATOR = ',';


        private readonly Token[] _parsedTokens;

        public TerminalStatusReadResponse(Token[] parsedTokens) : base(parsedTokens)
        {
            _parsedTokens = parsedTokens;
        }
        public override TerminalStatusReadOutcome CreateOutcome()
        {
            if (_responseCode == Enums.ResponseCode.Success)
            {
                // Needs at least five tokens so that index 4 exists; the prompt token at index 3
                // is then read as well, and a blank value there gives 0.
                if (_parsedTokens.Length > (int)ResponseLayout.Message)
                {
                    var infoMessage = _parsedTokens[(int)ResponseLayout.Message].Value;
                    // Split keeps empty entries, so a blank field keeps its position and falls
                    // back to its default below instead of shifting the later fields.
                    var infoLines = infoMessage.Split(MESSAGE_SEPARATOR);
                    // Each message field is checked for count and emptiness before it is parsed,
                    // so "4,8" gives min 4, max 8, '\0' and None. A field that is present but is
                    // not an integer, not exactly one character or not an enum member still
                    // throws. The status is parsed as hex before the cast, so "1A" gives 26.
                    return new TerminalStatusReadOutcome(_function, _responseCode,
                        (Enums.TransactionStatus) _parsedTokens[(int) ResponseLayout.TransactionStatus].GetLong(NumberStyles.HexNumber),
                        string.IsNullOrWhiteSpace(_parsedTokens[(int)ResponseLayout.SequentialNumberOfPrompt].Value) ? 0 : _parsedTokens[(int)ResponseLayout.SequentialNumberOfPrompt].GetLong(),
                        infoLines.Length >= 1 && !string.IsNullOrEmpty(infoLines[0]) ? int.Parse(infoLines[(int) MessageLayout.MinimalNumberOfCharacters]) : 0,
                        infoLines.Length >= 2 && !string.IsNullOrEmpty(infoLines[1]) ? int.Parse(infoLines[(int) MessageLayout.MaxNumberOfCharacters]) : 0,
                        infoLines.Length >= 3 && !string.IsNullOrEmpty(infoLines[2]) ? char.Parse(infoLines[(int) MessageLayout.AllowedCharacters]) : char.MinValue,
                        infoLines.Length >= 4 && !string.IsNullOrEmpty(infoLines[3]) ? (TerminalStatusReadOutcome.SpecialCharacterState) Enum.Parse(typeof(TerminalStatusReadOutcome.SpecialCharacterState), infoLines[(int) MessageLayout.AllowedSpecialCharacters]) : TerminalStatusReadOutcome.SpecialCharacterState.None,
                        infoLines.Length >= 5 && !string.IsNullOrEmpty(infoLines[4]) ? infoLines[(int) MessageLayout.Message] : string.Empty);
                }
                // Reached with four tokens or fewer; the status token at index 2 must still exist,
                // and the prompt fields keep their defaults.
                return new TerminalStatusReadOutcome(_function, _responseCode, (Enums.TransactionStatus)_parsedTokens[(int)ResponseLayout.TransactionStatus].GetLong(NumberStyles.HexNumber));
            }
            return new TerminalStatusReadOutcome(_function, _responseCode);
        }

        private enum ResponseLayout
        {
            TransactionStatus = 2,
            SequentialNumberOfPrompt,
            Message
        }

        private enum MessageLayout
        {
            MinimalNumberOfCharacters,
            MaxNumberOfCharacters,
            AllowedCharacters,
            AllowedSpecialCharacters,
            Message
        }

        
    }
}
