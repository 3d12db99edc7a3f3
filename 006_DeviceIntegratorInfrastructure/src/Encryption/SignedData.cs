/*
 * Immutable pair of a JSON payload and its signature, serialized whole by the encrypter before
 * encryption.
 */
namespace DeviceIntegrator.Infrastructure.Encryption
{
    public sealed class SignedData
    {
        public string Data { get; }
        
        public string Signature { get; }
        
        public SignedData(string data, string signature)
        {
            this.Data = data;
            this.Signature = signature;
        }
    }
}
