/*
 * SHA-224: the shared 32-bit SHA-2 rounds with their own starting words and a 28-byte output.
 */
namespace GalmeLor.SmartCard.SecurityModule
{
	public class Sha224Digest : CryShortSHA2
	{
		static internal readonly uint[] InitialState224 = 
		{
			0xc1059ed8, 0x367cd507, 0x3070dd17, 0xf70e5939, 0xffc00b31, 0x68581511, 0x64f98fa7, 0xbefa4fa4
		};

		public Sha224Digest() : base(28, InitialState224)
		{
		}
	}
}
