/*
 * Parses the status reply. Success needs an ACK and a first content byte equal to InterfaceOk.
 */
using System.Linq;
using FluentAssertions;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;


public class MonerisStatusParser : MonerisBaseParser
{
    private const byte InterfaceOk = 1;
    
    protected override MonerisUxResponse FormatResponse()
    {
        _frame[4].Should().Be(MonerisClassId.PpPos);
        _frame[6].Should().Be(MonerisApiId.Status);

        var content = GetContent();

        var response = new MonerisUxResponse
        {
            IsSuccess = IsSuccess() && content.First() == InterfaceOk
        };

        return response;
    }

    private IEnumerable<byte> GetContent()
    {
        // Two bytes at index 8 give the content length, and the content starts at index 10. Empty
        // content makes First throw, which Parse wraps.
        var dataLength = GetLength(8);

        return _frame.Skip(10).Take(dataLength);
    }
}
