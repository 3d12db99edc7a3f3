using System;
using System.Text;

namespace GalmeLor.SmartCard.SecurityModule
{
	/// <summary>
	/// Provides simple cryptographic algorithms based on AES block ciphers to encrypt and decrypt strings with 
	/// specified password.
	/// </summary>
	public class CrySimpleCrypt
	{
		/// <summary>
		/// Constructs an instance of a CrySimpleCrypt encryption services. One instance can be used to encrypt 
		/// or decrypt data with the specified password set via the SetPassword method.
		/// </summary>
		public CrySimpleCrypt()
		{
			bcCrypto = new AesCipher(32);
			nBlockBytes = bcCrypto.BlockSize;
			// Placeholder: replace with the deployment's 64-byte salt.
			vbSeed = new byte[] {
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
			};
		}

		/// <summary>
		/// Sets the password used in the encryption and decryption process.
		/// </summary>
		/// <param name="sPassword">The password for the crypto algorithms.</param>
		/// <remarks>
		/// To ensure the security of the confidentiality and uniqueness of the password, 
		/// use a long randomized alphanumeric string in practical applications.</remarks>
		public void SetPassword(string sPassword)
		{
			if (sPassword == null) {
				throw new ArgumentNullException();
			}
			// The key is SHA-256 over the seed followed by the UTF-16LE password bytes. The same
			// password and seed always give the same 32-byte key.
			Sha256Digest aDigest = new Sha256Digest();
			aDigest.Initialize();
			aDigest.HashCore(vbSeed);
			aDigest.HashCore(UnicodeEncoding.Unicode.GetBytes(sPassword));
			vbKey = aDigest.HashFinal();
		}

		/// <summary>
		/// Encrypts a byte array with the password provided via SetPassword.
		/// </summary>
		/// <param name="vbData">Data to be encrypted.</param>
		/// <returns>Encrypted data in bytes.</returns>
		public byte[] Encrypt(byte[] vbData)
		{
			if (vbData == null) {
				throw new System.ArgumentNullException();
			}

			if (vbKey == null) {
				throw new InvalidOperationException();
			}

			int nPlainLen = vbData.Length;
			int nBlockSizeMask = -nBlockBytes;
			// Rounds up to the next multiple of the block size and always adds at least one byte.
			// With 16-byte blocks, 10 bytes become 16, 16 become 32, and 0 become 16. The mask
			// works only for power-of-two block sizes.
			int nPaddedLen = (nPlainLen + nBlockBytes) & nBlockSizeMask;

			byte[] vbCrypt = new byte[nPaddedLen];

			System.Buffer.BlockCopy(vbData, 0, vbCrypt, 0, nPlainLen);

			int nIndex;
			for (nIndex = nPlainLen; nIndex < nPaddedLen; nIndex++) {
				vbCrypt[nIndex] = 0;
			}
			// The last byte stores the pad count, 1..block size, and the other pad bytes are zero.
			// Decrypt reads this byte to strip the padding.
			vbCrypt[nPaddedLen - 1] = (byte)(nPaddedLen - nPlainLen);

			bcCrypto.Initialize(vbKey, true);
			int j = 0;

			// Each block is processed independently and in place.
			while (j < nPaddedLen) {
				bcCrypto.CryptBlock(vbCrypt, j, vbCrypt, j);
				j += nBlockBytes;
			}
			return vbCrypt;
		}

		/// <summary>
		/// Encrypts a string with the password provided via SetPassword.
		/// </summary>
		/// <param name="sData">Data to be encrypted.</param>
		/// <returns>Encrypted data in a string.</returns>
		/// <remarks>The string will be handled as Unicode encoding bytes before converting them into base64 strings.
		/// </remarks>
		public string Encrypt(string sData)
		{
			if (sData == null) {
				throw new ArgumentNullException();
			}
			// Strings go through UTF-16 bytes and then Base64. Decrypt(string) reverses the same
			// two steps.
			byte[] vbData = System.Text.UnicodeEncoding.Unicode.GetBytes(sData);
			byte[] vbCrypt = Encrypt(vbData);
			return System.Convert.ToBase64String(vbCrypt, 0, vbCrypt.Length);
		}

		/// <summary>
		/// Decrypts an encrypted byte array with the password provided via SetPassword.
		/// </summary>
		/// <param name="vbCryptogram">Encrypted data.</param>
		/// <returns>Decrypted data as byte array.</returns>
		public byte[] Decrypt(byte[] vbCryptogram)
		{
			if (vbCryptogram == null) {
				throw new System.ArgumentNullException();
			}
			// Only whole blocks are accepted.
			if (vbCryptogram.Length % nBlockBytes != 0) {
				throw new System.ArgumentException();
			}

			if (vbKey == null) {
				throw new InvalidOperationException();
			}

			int nCryptLen = vbCryptogram.Length;

			byte[] vbPlain = new byte[nCryptLen];

			bcCrypto.Initialize(vbKey, false);
			for (int i = 0; i < nCryptLen; i += bcCrypto.BlockSize) {
				bcCrypto.CryptBlock(vbCryptogram, i, vbPlain, i);
			}

			// With a wrong password this byte is effectively random, so FormatException is likely
			// but not certain.
			byte nLast = vbPlain[nCryptLen - 1];
			if (nLast == 0 || nLast > nBlockBytes) {
				throw new FormatException();
			}

			byte[] vbOutput = new byte[nCryptLen - nLast];
			System.Buffer.BlockCopy(vbPlain, 0, vbOutput, 0, vbOutput.Length);
			return vbOutput;
		}

		/// <summary>
		/// Decrypts an encrypted string with the password provided via SetPassword.
		/// </summary>
		/// <param name="sCryptogram">Encrypted data.</param>
		/// <returns>Decrypted data as a string.</returns>
		public string Decrypt(string sCryptogram)
		{
			if (sCryptogram == null) {
				throw new ArgumentNullException();
			}
			// Invalid Base64 also raises FormatException, here rather than in the pad check.
			byte[] vbCrypt = System.Convert.FromBase64String(sCryptogram);
			byte[] vbPlain = Decrypt(vbCrypt);
			return System.Text.UnicodeEncoding.Unicode.GetString(vbPlain, 0, vbPlain.Length);

		}

		private CryBlockCipher bcCrypto;
		private int nBlockBytes;
		private byte[] vbSeed;
		/// <summary>
		/// Stays null until SetPassword is called, and both Encrypt and Decrypt throw
		/// InvalidOperationException until then.
		/// </summary>
		private byte[] vbKey;
	}
}
