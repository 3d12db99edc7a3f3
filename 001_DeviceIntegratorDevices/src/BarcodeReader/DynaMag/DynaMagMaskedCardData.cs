/*
 * Immutable wrapper around the masked track text read from a card swipe.
 */
namespace DeviceIntegrator.Devices.BarcodeReader.DynaMag;


public sealed class DynaMagMaskedCardData
{
    public DynaMagMaskedCardData(string value)
    {
        Value = value;
    }

    public string Value { get; }
}
