/*
 * Builds and parses the PKCS #1 v1.5 type-2 block layout: EncodeMessage writes 00 02, nonzero
 * random padding, a zero separator and the message. DecodeMessage reverses this and returns null
 * on any malformed block.
 */
namespace GalmeLor.SmartCard.SecurityModule
{
    using System;

    public class CryKeyExchangePKCS : CryKeyExchange
    {
        public CryKeyExchangePKCS(RsaKey aRSA) : base(aRSA)
        {
        }

        public override byte[] DecodeKey(byte[] vbEncodedKey) =>
            DecodeMessage(vbEncodedKey);

        public override byte[] EncodeKey(byte[] vbKey) =>
            EncodeMessage(vbKey, base.RSA.ModulusBytes);

        public static byte[] DecodeMessage(byte[] vbEncodedMessage)
        {
            int index = 0;
            int length = vbEncodedMessage.Length;
            // Skips any number of leading zero bytes, including none; the first nonzero byte must
            // be 2.
            while (index < length)
            {
                byte value = vbEncodedMessage[index++];
                if (value == 0)
                {
                    continue;
                }
                if (value != 2)
                {
                    return null;
                }
                break;
            }
            if (index >= length)
            {
                return null;
            }
            int paddingLength = 0;
            while (index < length)
            {
                if (vbEncodedMessage[index++] == 0)
                {
                    break;
                }
                paddingLength++;
            }
            // Rejects fewer than 8 padding bytes, a missing separator or an empty message.
            // Example: 00 02, eight nonzero bytes, 00, AB CD returns AB CD.
            if ((paddingLength < 8) || (index >= length))
            {
                return null;
            }
            byte[] dst = new byte [length - index];
            System.Buffer.BlockCopy(vbEncodedMessage, index, dst, 0, length - index);
            return dst;
        }

        public static byte[] EncodeMessage(byte[] vbMessage, int nModulusBytes)
        {
            int modulusBytes = nModulusBytes;
            int length = vbMessage.Length;
            byte[] dst = new byte [modulusBytes];
            dst[1] = 2;
            // Random nonzero bytes fill indices 2 through modulusBytes - length - 2, and the byte
            // before the message stays zero as the separator. Example: 128 and 24 give 101 random
            // bytes at 2 to 102, a zero at 103 and the message at 104 to 127. For DecodeMessage to
            // accept the block, the message can be at most modulusBytes - 11 bytes long.
            CryRandom.FillRandomNonZeroBytes(dst, 2, (modulusBytes - length) - 3);
            System.Buffer.BlockCopy(vbMessage, 0, dst, modulusBytes - length, length);
            return dst;
        }
    }
}
