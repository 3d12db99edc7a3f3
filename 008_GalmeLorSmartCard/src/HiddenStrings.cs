/*
 * Stand-ins for the string-hiding helpers of this library's obfuscated build. The decoding of
 * the hidden strings is not part of these sources: each helper hands back what it is given,
 * and the calls keep their hidden arguments.
 */

internal static class EncryptedStrings
{
	public static string DecryptString(string sValue, int nKey) => sValue;
}

internal static class SecretStore
{
	public static string Decrypt(string sValue, int nKey) => sValue;
}

internal static class StringDecoder
{
	public static string Decode(string sValue) => sValue;

	public static string DecodeString(string sValue, int nKey) => sValue;
}

internal static class StringDecryptor
{
	public static string Resolve(string sValue) => sValue;
}
