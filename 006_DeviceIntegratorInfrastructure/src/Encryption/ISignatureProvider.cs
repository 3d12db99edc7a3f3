/*
 * Produces a signature string for an input string.
 */
namespace DeviceIntegrator.Infrastructure.Encryption
{
    public interface ISignatureProvider
    {
        string Get(string input);
    }
}
