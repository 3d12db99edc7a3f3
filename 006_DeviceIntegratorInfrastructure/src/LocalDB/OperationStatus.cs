/*
 * Operation states, stored as short values: Created is 0, Processed is 1.
 */
namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public enum OperationStatus : short
    {
        Created = 0,
        Processed,
    }
}
