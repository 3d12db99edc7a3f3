/*
 * Parses the reply to a display-text command. After the base frame checks, it asserts the class
 * byte and byte 6, reports ACK as success and, on NAK, fills in the numeric error code and its
 * description.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;

using FluentAssertions;

using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;

public class DisplayParser : MonerisBaseParser
{
    protected override MonerisUxResponse FormatResponse()
    {
        _frame[4].Should().Be(MonerisClassId.PpLcd);
        _frame[6].Should().Be(MonerisApiId.DisplayText);

        var errorCode = GetErrorCode();
        var response = new MonerisUxResponseWithError
        {
            IsSuccess = IsSuccess(),
            ErrorCode = errorCode,
            ErrorMessage = GetMessageFromErrorCode(errorCode)
        };

        return response;
    }
}
