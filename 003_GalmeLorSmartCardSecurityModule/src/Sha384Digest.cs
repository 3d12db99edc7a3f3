/*
 * Passes a 48-byte digest size and the eight 64-bit starting words below to the CryLongSHA2 base
 * constructor.
 */
using System;

namespace GalmeLor.SmartCard.SecurityModule
{
	public class Sha384Digest : CryLongSHA2
	{
		static internal readonly UInt64[] InitialState384 = 
		{
			0xcbbb9d5dc1059ed8, 0x629a292a367cd507, 0x9159015a3070dd17, 0x152fecd8f70e5939, 
			0x67332667ffc00b31, 0x8eb44a8768581511, 0xdb0c2e0d64f98fa7, 0x47b5481dbefa4fa4
		};

		public Sha384Digest() : base(48, InitialState384)
		{
		}
	}
}
