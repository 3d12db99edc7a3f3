/*
 * Card dispenser device: prepare a card, read its number, reject or eject it, and check whether it
 * was collected.
 */
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.CardSupplier;

public interface ICardSupplier : IDevice
{
    void PrepareCard();
    string ReadCardNumber();
    void RejectCard();
    void EjectCard();
    bool CheckIfCardCollected();
}
