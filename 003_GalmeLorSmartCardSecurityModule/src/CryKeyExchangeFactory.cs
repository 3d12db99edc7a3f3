/*
 * Maps a CryKeyExchangeScheme value to the matching CryKeyExchange subclass bound to the given RSA
 * key.
 */
namespace GalmeLor.SmartCard.SecurityModule
{
    public sealed class CryKeyExchangeFactory
    {
        private CryKeyExchangeFactory()
        {
        }

        public static CryKeyExchange Create(CryKeyExchangeScheme nScheme, RsaKey aRSA)
        {
            switch (nScheme)
            {
                case CryKeyExchangeScheme.ZeroPad:
                    return new CryKeyExchangeZeroPad(aRSA);

                case CryKeyExchangeScheme.PKCS1_V1_5:
                    return new CryKeyExchangePKCS(aRSA);
            }
            // Any other scheme value yields null, so callers must check the result.
            return null;
        }
    }
}
