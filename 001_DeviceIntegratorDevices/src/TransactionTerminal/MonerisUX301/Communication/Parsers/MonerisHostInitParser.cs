/*
 * Parses the host-initialization reply, asserting the class byte, API byte and Initialization tag.
 * Success needs both an ACK and a data string that begins with "I01", compared ignoring case. On
 * NAK, the error code and its description are filled in.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;

using System;

using NLog;

using FluentAssertions;

using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;

public class MonerisHostInitParser : MonerisBaseParser
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    protected override MonerisUxResponse FormatResponse()
    {
        _frame[4].Should().Be(MonerisClassId.PpPos);
        _frame[6].Should().Be(MonerisApiId.PpPosInfo);
        _frame[DATA_POSITION].Should().Be(MonerisTagId.Initialization);

        // The string starts at DATA_POSITION, so its first character is the tag byte asserted just
        // above.
        var receiptText = GetDataAsString();
        Logger.Info("Moneris UX301 Host initialization data: {Data}", receiptText);
        var isHostInitSuccessful = receiptText.StartsWith("I01", StringComparison.InvariantCultureIgnoreCase);

        var errorCode = GetErrorCode();
        var response = new MonerisUxResponseWithError
        {
            IsSuccess = IsSuccess() && isHostInitSuccessful,
            ErrorCode = errorCode,
            ErrorMessage = GetMessageFromErrorCode(errorCode)
        };

        return response;
    }

}
