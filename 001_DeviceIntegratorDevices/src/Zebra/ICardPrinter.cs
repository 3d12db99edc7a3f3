using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.Zebra;

/// <summary>
/// PrintCard returns a status instead of throwing for expected failures such as no printer
/// selected.
/// </summary>
public interface ICardPrinter : IDevice
{
    // Method to print the identification card
    PrintCardStatus PrintCard(CardClub club, CardUser user);
}
