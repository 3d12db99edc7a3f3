/*
 * Lists stream kinds. Each member has an explicit value, from 0x0 up to 0xA, so reordering the
 * members leaves the numbers unchanged.
 */
namespace DeviceIntegrator.Devices.RdlcPrinting;

public enum FileStreamType
{
    Unknown = 0x0,
    Data = 0x1,
    ExtendedAttributes = 0x2,
    SecurityData = 0x3,
    AlternateDataStream = 0x4,
    Link = 0x5,
    PropertyData = 0x6,
    ObjectId = 0x7,
    ReparseData = 0x8,
    SparseBlock = 0x9,
    TransactionData = 0xA,
}
