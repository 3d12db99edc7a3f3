/*
 * Builds the outgoing request frames for sale, refund and settle commands through the injected
 * formatter. Each builder starts from a header carrying a two-character message code, appends TLV
 * fields in order, then wraps the body with PackSerial using its length. Any field must be
 * appended before that final call to be part of the sent frame.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames;

using DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Command;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

/// <summary>
/// This is a frame builder.
/// </summary>
[Dependency]
public sealed class FrameBuilder : IFrameBuilder
{
    private readonly IFrameFormatter _formatter;

    /// <summary>
    /// Creates a new frame builder.
    /// </summary>
    /// <param name="formatter"></param>
    public FrameBuilder(IFrameFormatter formatter)
    {
        _formatter = formatter;
    }

    /// <inheritdoc />
    public byte[] BuildRefundFrame(RefundCommand command)
    {
        byte[] frame = _formatter.PackECRHeader("27");

        // The amount, already in minor units, goes under tag "40" with a field length of 12;
        // refund frames carry no merchant tag.
        frame = _formatter.PackTLV(frame, "40", 12, command.Amount);

        return _formatter.PackSerial(frame, frame.Length);
    }

    /// <inheritdoc />
    public byte[] BuildSaleFrame(SaleCommand command)
    {
        byte[] frame = _formatter.PackECRHeader("20");

        frame = _formatter.PackTLV(frame, "40", 12, command.Amount);
        AppendMerchant(command, ref frame);

        return _formatter.PackSerial(frame, frame.Length);
    }

    /// <inheritdoc />
    public byte[] BuildSettleFrame(SettleCommand command)
    {
        byte[] frame = _formatter.PackECRHeader("50");

        frame = _formatter.PackTLV(frame, "HN", 3, "999");

        AppendMerchant(command, ref frame);

        return _formatter.PackSerial(frame, frame.Length);
    }

    /// <summary>
    /// Add '45' TLV, which allows to set merchant.
    /// </summary>
    /// <param name="command">Command.</param>
    /// <param name="bySendBuf">Frame.</param>
    private void AppendMerchant(BaseCommand command, ref byte[] bySendBuf)
    {
        // A merchant of zero or less adds no "45" tag, and the frame is left as it was.
        if (command.Merchant > 0)
        {
            bySendBuf = _formatter.PackTLV(bySendBuf, "45", 1, (long)command.Merchant);
        }
    }
}
