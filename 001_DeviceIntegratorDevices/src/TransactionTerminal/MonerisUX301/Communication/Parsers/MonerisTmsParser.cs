/*
 * Parses the TMS-init reply after asserting its class byte and API byte. ACK is success; on NAK,
 * the error code and its description are filled in for Initialize to report.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;

using FluentAssertions;

using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;

public class MonerisTmsParser : MonerisBaseParser
{
    protected override MonerisUxResponse FormatResponse()
    {
        _frame[4].Should().Be(MonerisClassId.PpTms);
        _frame[6].Should().Be(MonerisApiId.TmsInit);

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
