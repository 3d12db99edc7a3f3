namespace GalmeLor.SmartCard.SecurityModule
{
	/// <summary>
	/// Provides a factory to create instances of signature classes based on various schemes that define padding algorithm.
	/// </summary>
	public sealed class CrySignatureFactory
	{
		/// <summary>
		/// The constructor is private because only the static Create is meant to be used.
		/// </summary>
		private CrySignatureFactory()
		{
		}
		
		/// <summary>
		/// Creates an instance of a signature class based on the specific scheme.
		/// </summary>
		/// <param name="nScheme">Signature scheme to be used.</param>
		/// <param name="aRSA">RSA object used for signature calcualtion.</param>
		/// <returns>Signature class performing the specified algorithm as the scheme defines.</returns>
		public static CrySignature Create(CrySignatureScheme nScheme, RsaKey aRSA)
		{
			// ISO9796_2 and DINSIG share one implementation. Unknown schemes return null, so
			// callers must check the result.
			switch (nScheme) {
				case CrySignatureScheme.ISO9796_1:
					return new CrySignatureISO9796(aRSA);
				case CrySignatureScheme.PKCS1_V1_5:
					return new CrySignaturePKCS(aRSA);
				case CrySignatureScheme.ISO9796_2:
				case CrySignatureScheme.DINSIG:
					return new CrySignatureDINSIG(aRSA);
				case CrySignatureScheme.PSS:
					return new CrySignaturePSS(aRSA);
				default:
					return null;
			}
		}
	}
}
