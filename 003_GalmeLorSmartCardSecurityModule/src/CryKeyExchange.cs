/*
 * Carries out RSA key transport. Encrypt and Decrypt apply the RsaKey to a block treated as a big
 * number, while subclasses supply the EncodeKey and DecodeKey padding around the raw key.
 */
namespace GalmeLor.SmartCard.SecurityModule
{
    public abstract class CryKeyExchange
    {
        private RsaKey _rsa;

        protected CryKeyExchange(RsaKey aRSA)
        {
            this._rsa = aRSA;
        }

        public virtual byte[] Decrypt(byte[] vbEncryptedKey)
        {
            BigNumber encKey = BigNumber.Decode(vbEncryptedKey);
            return this._rsa.Decrypt(encKey).ToBytes();
        }

        public abstract byte[] DecodeKey(byte[] vbEncodedKey);
        public abstract byte[] EncodeKey(byte[] vbKey);

        public virtual byte[] Encrypt(byte[] vbEncodedKey)
        {
            BigNumber key = BigNumber.Decode(vbEncodedKey);
            // The result is requested at the modulus byte length; Decrypt requests no length.
            return this._rsa.Encrypt(key).ToBytes(this._rsa.ModulusBytes);
        }

        protected RsaKey RSA =>
            this._rsa;
    }
}
