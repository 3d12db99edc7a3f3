/*
 * Converts hex card numbers to decimal and reports whether reversal encoding applies.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;

public interface IHexCardNumberConverter
{
    bool IsReversalEncoded { get; }
    string ConvertToDecimal(string hex);
}
