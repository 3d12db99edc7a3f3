/*
 * Turns any object into encrypted text that carries both its JSON and a signature of that JSON.
 * Encrypt serializes the object, has the signature provider sign the JSON, wraps both in
 * SignedData, serializes that again and AES-encrypts the result with a key taken from the station
 * context's EndpointId. The ciphertext bytes are finally passed through ToHexString.
 */
using System.IO;
using System.Security.Cryptography;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using Newtonsoft.Json;

namespace DeviceIntegrator.Infrastructure.Encryption
{
    [Dependency]
    public sealed class Encrypter : IEncrypter
    {
        private readonly ISignatureProvider _signatureProvider;
        private readonly IStationContextProvider _stationContextProvider;
       
        public Encrypter(ISignatureProvider signatureProvider, IStationContextProvider stationContextProvider)
        {
            _stationContextProvider = stationContextProvider;
            _signatureProvider = signatureProvider;
        }

        public string Encrypt(object @object)
        {
            // A null object or a missing station context is rejected before any serialization
            // starts.
            ContractValidation.IsNotNull(@object, "Invalid argument passed for encryption. Null has been received.");
            var stationContext = _stationContextProvider.Get();
            ContractValidation.IsNotNull(stationContext, "Application context is not available.");
            
            var @string = JsonConvert.SerializeObject(@object);
            var signature = _signatureProvider.Get(@string);
            var signedData = new SignedData(@string, signature);
            
            var key = stationContext.EndpointId.ToByteArray();
            using (var aes = new AesCryptoServiceProvider())
            {
                // The same bytes serve as key and IV; an AES IV must be 16 bytes, so
                // EndpointId.ToByteArray has to yield exactly 16.
                aes.Key = key;
                aes.IV = key;
                
                return Encrypt(aes
                        .CreateEncryptor(), signedData)
                    .ToHexString();
            }
        }

        private byte[] Encrypt(ICryptoTransform encryptor, SignedData signedData)
        {
            using (var memory = new MemoryStream())
            {
                using (CryptoStream crypt = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                using (StreamWriter writer = new StreamWriter(crypt))
                {
                    // Leaving this block closes the writer and CryptoStream, which flushes the
                    // final padded block; calling ToArray inside it would lose that block.
                    writer.Write(JsonConvert.SerializeObject(signedData));
                }

                return memory
                    .ToArray();
            }
        }
    }
}
