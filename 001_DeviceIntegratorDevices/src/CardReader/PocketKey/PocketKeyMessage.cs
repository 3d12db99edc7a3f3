/*
 * Holds one parsed frame: command byte, code byte and raw payload.
 */
namespace DeviceIntegrator.Devices.CardReader.PocketKey;

public class PocketKeyMessage
{
    public byte Cmd { get; set; }

    public byte Code { get; set; }

    public byte[] Payload { get; set; }
}
