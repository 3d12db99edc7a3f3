using System;
using System.Text;
using NLog;
using System.Security.Cryptography;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;

/// <summary>
///     This class exposes methods for decrypting and encrypting data.
/// </summary>
public static class DirectConnectStringExtensions
{
    /// <summary>
    ///     This method decrypt the data and return it.
    /// </summary>
    /// <param name="content"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    public static string DecryptString(this string content, string password)
    {
        try
        {
            // Content must be valid Base64, or a FormatException is logged and rethrown.
            var data = Convert.FromBase64String(content);
            var key = new byte[32];
            var iv = new byte[16];

            // The key is the UTF-16 bytes of the password, zero-padded to 32. The password must be
            // at most 16 characters, or the copy throws, and null throws too. For example, "abc"
            // gives 6 bytes then 26 zeros.
            Array.Copy(Encoding.Unicode.GetBytes(password), key, Encoding.Unicode.GetBytes(password).Length);
            // The IV is the first 16 key bytes, so it is fixed for a given password.
            Array.Copy(key, iv, 16);
            
            using (var rijndael = Rijndael.Create())
            {
                rijndael.Key = key;
                rijndael.IV = iv;
                rijndael.Padding = PaddingMode.PKCS7;

                var encrypted = rijndael.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);

                // The plaintext is decoded as UTF-16, matching the key encoding.
                var decryptedContent = Encoding.Unicode.GetString(encrypted);

                return decryptedContent;
            }

        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to decrypt string");
            throw;
        }
    }

    /// <summary>
    ///     Returns the Logger.
    /// </summary>
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
}
