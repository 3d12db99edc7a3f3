/*
 * Signs a string by hashing its UTF-8 bytes with SHA-1 and passing the 20-byte digest through
 * ToHexString; null or empty input is rejected by ContractValidation first.
 */
using System.Security.Cryptography;
using System.Text;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Infrastructure.Encryption
{
    [Dependency]
    public sealed class SignatureProvider : ISignatureProvider
    {
        public string Get(string input)
        {
            ContractValidation.Strings.IsNotEmpty(input, "Invalid argument passed for signing. Null or empty string has been received.");
            using (var sha1 = new SHA1Managed())
            {
                return sha1
                    .ComputeHash(Encoding.UTF8.GetBytes(input))
                    .ToHexString();
            }
        }
    }
}
