/*
 * Lists card entry methods 0 to 6, with Unknown set apart at 10; None, at 0, is the default.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto
{
    public enum EntryMethodOut
    {
        None            = 0,
        Keyed           = 1,
        Swiped          = 2,
        Inserted        = 3,
        Waved           = 4,
        KeyedNotPresent = 5,
        SwipedFallback  = 6,
        
        Unknown         = 10
    }
}
