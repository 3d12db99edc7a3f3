/*
 * Applies no padding: EncodeKey and DecodeKey return the very array passed in, so Encrypt and
 * Decrypt work on the raw key bytes.
 */
namespace GalmeLor.SmartCard.SecurityModule
{
    public class CryKeyExchangeZeroPad : CryKeyExchange
    {
        public CryKeyExchangeZeroPad(RsaKey aRSA) : base(aRSA)
        {
        }

        public override byte[] DecodeKey(byte[] vbEncodedKey) =>
            vbEncodedKey;

        public override byte[] EncodeKey(byte[] vbKey) =>
            vbKey;
    }
}
