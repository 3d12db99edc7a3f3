/*
 * Turns a raw terminal reply into a typed response object. Decompose strips the serial wrapping
 * and reads the two-character response code at bytes 14–15. When the code is "00", it fills every
 * property marked with FrameFieldTypeAttribute from the field data that starts at byte 18.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames;

using System;
using System.Linq;
using System.Reflection;
using DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Command;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

/// <summary>
/// This is a frame decomposer.
/// </summary>
[Dependency]
public sealed class FrameDecomposer : IFrameDecomposer
{
    private const byte ACK = 0x06;
    private const byte NACK = 0x15;

    private readonly IFrameFormatter _formatter;

    /// <summary>
    /// Creates a new frames decomposer.
    /// </summary>
    /// <param name="formatter">Formatter.</param>
    public FrameDecomposer(IFrameFormatter formatter)
    {
        _formatter = formatter;
    }

    /// <inheritdoc />
    public bool IsAck(byte[] frame)
    {
        // Only the first byte is checked, so an empty frame throws here; CanSkipFrame calls
        // IsEmpty first to avoid that.
        return frame[0] == ACK;
    }

    /// <inheritdoc />
    public bool IsNack(byte[] frame)
    {
        return frame[0] == NACK;
    }

    /// <inheritdoc />
    public bool IsEmpty(byte[] frame)
    {
        return frame.Length == 0;
    }

    /// <inheritdoc />
    public Result<TDecomposedResponse> Decompose<TDecomposedResponse>(byte[] frame) where TDecomposedResponse : DecomposedResponse
    {
        byte[] external = _formatter.UnpackSerial(frame, frame.Length);
        // A reply that is empty or does not begin with '6' yields the default result, null, which
        // the executor treats as a failed operation.
        if (external.Length == 0 || external[0] != '6')
        {
            return default;
        }

        TDecomposedResponse response = Activator.CreateInstance<TDecomposedResponse>();

        ResponseCode responseCode = GetResponseCode(external);

        response.ResponseCode = responseCode;

        // Any code other than "00" returns an error result whose response carries only
        // ResponseCode.
        if (CheckIfError(external))
        {
            return new(new[] { new ErrorMessage(responseCode.ToString()) }, response);
        }

        byte[] sData = new byte[external.Length - 18];
        Buffer.BlockCopy(external, 18, sData, 0, external.Length - 18);

        // GetProperties includes inherited public properties, so the shared DecomposedResponse
        // fields are filled too; ResponseCode has no attribute and is skipped.
        PropertyInfo[] properties = response.GetType().GetProperties()
            .Where(x => x.GetCustomAttributes(typeof(FrameFieldTypeAttribute), true).Any()).ToArray();

        foreach (var propert in properties)
        {
            FrameFieldType fieldType = ((FrameFieldTypeAttribute)propert.GetCustomAttributes(typeof(FrameFieldTypeAttribute), true)
                .First()).FrameFieldType;

            // The lookup key is the enum member's Description, or its name when it has none.
            string fieldName = fieldType.GetDescription();

            string value = _formatter.GetFieldData(sData, fieldName);

            // A field that is not found stays null; a found value has surrounding whitespace
            // trimmed.
            propert.SetValue(response, value?.Trim());
        }

        return new(response);
    }

    private bool CheckIfError(byte[] frame)
    {
        // '00' is Approved condition
        return !(frame[14] == '0' && frame[15] == '0');
    }

    private ResponseCode GetResponseCode(byte[] frame)
    {
        byte[] buf = new byte[2];
        Buffer.BlockCopy(frame, 14, buf, 0, 2);

        string sTemp = _formatter.ByteToStr(buf);

        foreach (ResponseCode code in Enum.GetValues(typeof(ResponseCode)).Cast<ResponseCode>())
        {
            if (code.GetDescription().Equals(sTemp, StringComparison.InvariantCultureIgnoreCase))
            {
                return code;
            }
        }

        // Two characters that match no ResponseCode description, compared case-insensitively, map
        // to Declined.
        return ResponseCode.Declined;
    }
}
