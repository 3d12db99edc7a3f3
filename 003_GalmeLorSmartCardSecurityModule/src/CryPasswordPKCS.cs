using System;
using System.Text;

namespace GalmeLor.SmartCard.SecurityModule
{

	/// <summary>
	/// This class implements the key derivation function proposed in PKCS #5.
	/// </summary>
	public class CryPasswordPKCS
	{
		
		// Constructors

		public CryPasswordPKCS()
		{
		}

        /// <summary>
        /// Changing the encoding changes the derived key for any password with characters outside
        /// ASCII.
        /// </summary>
        Encoding pwdEncoding = CodePagesEncodingProvider.Instance.GetEncoding(1252); // ANSI / ISO Latin 1 (.NET serves code pages through this provider)

		// Properties

		public System.Text.Encoding PasswordEncoding
		{
			get
			{
				return pwdEncoding;
			}

			set
			{
				pwdEncoding = value;
			}
		}

		// Methods

		// nDigestAlgoritm must support HMAC
		public byte[] DeriveKey(String sPassword, byte[] vbSalt, Int32 nInterationCount, CryDigestAlgorithm nDigestAlgorithm, Int32 nDerivedKeyLength)
		{
            byte[] vbPassword = PasswordEncoding.GetBytes(sPassword);

            CryHMAC hmac = new CryHMAC(nDigestAlgorithm);

            int hlen = hmac.MacLength;
            byte[] vbDerivedKey = new byte[nDerivedKeyLength];

            // i is the 1-based block index. Each block yields hlen key bytes. Example: a 32-byte
            // key with a 20-byte MAC uses blocks 1 and 2, taking 20 and 12 bytes.
            int i = 1;
            int wr = 0;
            while (wr < nDerivedKeyLength)
            {
                // salt calculation
                byte[] u = null;

                // concatenated block size - may by last block
                int nConcBlockSize = Math.Min(hlen, nDerivedKeyLength - wr);

                // for iteration count
                for (int c = 0; c < nInterationCount; c++)
                {
                    // The HMAC is rekeyed with the password every round. Round one hashes the salt
                    // followed by i as 4 big-endian bytes. Later rounds hash the previous output.
                    hmac.Initialize(vbPassword);
                    if (u == null) // first round
                    {
                        hmac.HashCore(vbSalt);
                        hmac.HashByte((byte)((i >> 24) & 0xFF));
                        hmac.HashByte((byte)((i >> 16) & 0xFF));
                        hmac.HashByte((byte)((i >> 8) & 0xFF));
                        hmac.HashByte((byte)((i & 0xFF)));
                    }
                    else // second or other round
                    {
                        hmac.HashCore(u);
                    }
                    u = hmac.HashFinal();

                    // All round outputs are XORed together, truncated for the last block. An
                    // iteration count of zero or less leaves the key all zero.
                    for (int j = 0; j < nConcBlockSize; j++)
                        vbDerivedKey[wr + j] ^= u[j];
                }

                i++;
                // Advances by a full hlen even for the short last block. This overshoot simply
                // ends the loop.
                wr += hlen;
            }

            return vbDerivedKey;
        }
	}

} // namespace GalmeLor.SmartCard.SecurityModule
