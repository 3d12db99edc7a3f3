namespace DeviceIntegrator.Devices.SignatureReader.Wacom;

/// <summary>
/// The shape of the JSON the external utility prints and of the payload sent as
/// "sendSignature".
/// </summary>
public class SignatureDto
{
    public byte[] Signature { get; set; }
}
