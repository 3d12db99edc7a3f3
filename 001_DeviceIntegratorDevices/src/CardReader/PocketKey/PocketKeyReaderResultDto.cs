/*
 * Carries a reader result: success flag, card number and fingerprint bytes.
 */
namespace DeviceIntegrator.Devices.CardReader.PocketKey;

public class PocketKeyReaderResultDto
{
    public bool IsSuccess { get; set; }
    
    public string CardNumber { get; set; }

    public byte[] Fingerprint { get; set; }
}
