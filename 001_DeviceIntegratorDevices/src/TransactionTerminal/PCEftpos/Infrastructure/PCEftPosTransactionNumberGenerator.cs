/*
 * Produces a 16-character reference for each transaction, the width of TransactionRequest's
 * reference field. A new GUID is stripped of its dashes, which leaves 32 hex digits. Sixteen of
 * them are then picked at random positions, repeats allowed, so the result holds hex digits only.
 */
using System;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.PosCommunication;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure
{
    [Dependency]
    public sealed class PCEftPosTransactionNumberGenerator : IPCEftPosTransactionNumberGenerator, IBaseProvider<string>
    {
        private const int TransactionNumberMaxLength = 16;
        private static readonly Random _random = new Random();
        public Result<string> Provide()
        {
            string guid = Guid.NewGuid().ToString();
            guid = guid.Replace("-", "");
            
            char[] tranId = new char[TransactionNumberMaxLength];
            for (int i = 0; i < TransactionNumberMaxLength; i++)
            {
                int index = _random.Next(guid.Length);
                tranId[i] = guid[index];
            }
            
            return new Result<string>(new string(tranId));
        }
    }
}
