/*
 * SHA-256: the shared 32-bit SHA-2 rounds started from these words, with all 32 bytes output.
 */
namespace GalmeLor.SmartCard.SecurityModule
{
	public class Sha256Digest : CryShortSHA2
	{
		static internal readonly uint[] InitialState256 = 
		{
			0x6a09e667, 0xbb67ae85, 0x3c6ef372, 0xa54ff53a, 0x510e527f, 0x9b05688c, 0x1f83d9ab, 0x5be0cd19
		};

		public Sha256Digest() : base(32, InitialState256)
		{
		}
	}
}
