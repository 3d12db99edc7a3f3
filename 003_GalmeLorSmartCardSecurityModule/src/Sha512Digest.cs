/*
 * Passes a 64-byte digest size and the eight 64-bit starting words below to the CryLongSHA2 base
 * constructor.
 */
using System;

namespace GalmeLor.SmartCard.SecurityModule
{
	public class Sha512Digest : CryLongSHA2
	{
		static internal readonly UInt64[] InitialState512 = 
		{
			0x6a09e667f3bcc908, 0xbb67ae8584caa73b, 0x3c6ef372fe94f82b, 0xa54ff53a5f1d36f1, 
			0x510e527fade682d1, 0x9b05688c2b3e6c1f, 0x1f83d9abfb41bd6b, 0x5be0cd19137e2179
		};

		public Sha512Digest() :base(64, InitialState512) 
		{
		}
	}
}
