/*
 * Checks a reply frame by recomputing the checksum over every byte but the last and comparing it
 * with that last byte, which is where RequestBuilder.Build puts its checksum.
 */
using System.Linq;

using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication
{
    [Dependency]
    public sealed class ResponseValidator : IResponseValidator
    {
        public bool Validate(byte[] bytes)
        {
            var checkSum = bytes.Last();
            var currentChecksum = bytes
                .Take(bytes.Length - 1)
                .CalculateCheckSum();

            return currentChecksum == checkSum;
        }
    }
}
