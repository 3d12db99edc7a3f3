/*
 * Payload of the card detected notification. It holds string identifiers and card type, a nullable
 * certificate flag that stays null when the value is absent, and the card's segments.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Notifications
{
    public class CardDataParameters
    {
        public string Iso4Byte { get; set; }
        public bool? CertificateOk { get; set; }
        public string ThirdPartySegmentData { get; set; }
        public string DataCarrierUID { get; set; }
        public string RFIDStandard { get; set; }
        public string MifareCardType { get; set; }
        public CardDataSegment[] CardData { get; set; }
    }
}
