/*
 * Declares a check contract on a BigNumber and four enums listing digest algorithms, hash padding
 * types, key exchange schemes and signature schemes.
 */
using GalmeLor.SmartCard.SecurityModule;

internal interface IKeyChecker
{
    bool Verify(BigNumber number);
}

namespace GalmeLor.SmartCard.SecurityModule
{
    /// <summary>
    /// Members take implicit values by position, with Undefined as zero and the default, so
    /// reordering or inserting members changes their numbers.
    /// </summary>
    public enum CryDigestAlgorithm
    {
        Undefined,
        RipeMD160,
        RipeMD128,
        SHA1,
        SHA256,
        SHA512,
        SHA384,
        Whirlpool,
        SHA224,
        MDC2
    }

    public enum CryHashPadType
    {
        PadZero,
        PadZeroWithLeadingBit,
        PadFF16
    }

    public enum CryKeyExchangeScheme
    {
        Undefined,
        ZeroPad,
        PKCS1_V1_5
    }

    public enum CrySignatureScheme
    {
        Undefined,
        ISO9796_1,
        ISO9796_2,
        PKCS1_V1_5,
        DINSIG,
        PSS
    }
}
