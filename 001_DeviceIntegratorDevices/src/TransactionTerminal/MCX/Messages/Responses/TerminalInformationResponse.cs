/*
 * Builds a TerminalInformationOutcome from a terminal information reply. On success the message
 * token at index 2 is split on commas into three address lines, a merchant id, a terminal id and
 * an optional application version. The three address lines are joined with single spaces. On any
 * other response code only function and return code are kept, and the message is not read.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses
{
    public sealed class TerminalInformationResponse : ResponseBase<TerminalInformationOutcome>
    {
        private const char MESSAGE_SEPARATOR = ',';

        private readonly Token[] _parsedTokens;

        public TerminalInformationResponse(Token[] parsedTokens) : base(parsedTokens)
        {
            _parsedTokens = parsedTokens;
        }
        public override TerminalInformationOutcome CreateOutcome()
        {
            if (_responseCode == Enums.ResponseCode.Success)
            {
                var infoMessage = _parsedTokens[(int) ResponseLayout.Message].Value;
                // Split keeps empty fields, so blank fields keep their positions; a message with
                // fewer than five fields makes the indexing below throw IndexOutOfRangeException.
                var infoLines = infoMessage.Split(MESSAGE_SEPARATOR);

                var line1 = infoLines[(int)MessageLayout.AddressLine1];
                var line2 = infoLines[(int)MessageLayout.AddressLine2];
                var line3 = infoLines[(int)MessageLayout.AddressLine3];

                // "A,B,C" gives "A B C"; blank lines still keep their spaces, so "A,,C" gives "A
                // C" with two spaces.
                var address = $"{line1} {line2} {line3}";
                var merchantId = infoLines[(int) MessageLayout.MerchantIdentifier];
                var terminalId = infoLines[(int) MessageLayout.TerminalIdentifier];
                // The version is the sixth field, at index 5, and is optional: a message with
                // exactly five fields yields an empty string instead of throwing.
                var appVersion = infoLines.Length >= 6 ? infoLines[(int) MessageLayout.ApplicationVersion] : string.Empty;
                return new TerminalInformationOutcome(_function, _responseCode, address, merchantId, terminalId, appVersion);
            }
            return new TerminalInformationOutcome(_function, _responseCode);
        }

        private enum ResponseLayout
        {
            Message = 2
        }

        private enum MessageLayout
        {
            AddressLine1,
            AddressLine2,
            AddressLine3,
            MerchantIdentifier,
            TerminalIdentifier,
            ApplicationVersion
        }
    }
}
