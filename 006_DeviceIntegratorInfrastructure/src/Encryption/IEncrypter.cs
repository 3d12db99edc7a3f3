/*
 * Encrypts any object into a string.
 */
namespace DeviceIntegrator.Infrastructure.Encryption
{
    public interface IEncrypter
    {
        string Encrypt(object @object);
    }
}
