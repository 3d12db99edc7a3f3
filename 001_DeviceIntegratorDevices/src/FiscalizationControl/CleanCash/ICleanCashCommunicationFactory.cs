/*
 * Creates a CleanCash communication object from the CleanCash_1_1 library.
 */
using CleanCash_1_1;

namespace DeviceIntegrator.Devices.FiscalizationControl.CleanCash;

public interface ICleanCashCommunicationFactory
{
    ICommunication Create();
}
