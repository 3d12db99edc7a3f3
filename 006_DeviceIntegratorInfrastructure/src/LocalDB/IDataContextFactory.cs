/*
 * Creates a new DiLocalDbContext for the local database.
 */
using DeviceIntegrator.Infrastructure.LocalDB.Structure;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public interface IDataContextFactory
    {
        DiLocalDbContext Create();
    }
}
