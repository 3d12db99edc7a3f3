/*
 * CRT591 operations: initialize, prepare, reject, eject, read a card and check pickup
 * asynchronously; the executor is disposable.
 */
using System;
using System.Threading.Tasks;

namespace DeviceIntegrator.Devices.CardSupplier.CRT591;

public interface ICrt591Executor : IDisposable
{
    bool Initialize();
    void PrepareCard();
    void RejectCard();
    void EjectCard();
    string ActivateAndReadCardNumber();

    Task<bool> CheckIfCardCollectedAsync();
}
