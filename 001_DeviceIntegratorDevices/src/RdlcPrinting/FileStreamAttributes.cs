namespace DeviceIntegrator.Devices.RdlcPrinting;

/// <summary>
/// Flag values that can be combined with bitwise OR; None means no attribute is set.
/// </summary>
[Flags]
public enum FileStreamAttributes
{
    None = 0,
    ModifiedWhenRead = 0x1, // The file will be considered modified when it is read
    ContainsSecurity = 0x2, // The list contains Security information
    ContainsProperties = 0x4, // The list contains Extended Properties
    Sparse = 0x8,// The file is sparse
}
