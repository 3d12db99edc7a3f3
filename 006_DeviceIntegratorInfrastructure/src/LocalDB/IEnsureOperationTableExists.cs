/*
 * Creates the operation table in the given context if it is missing, returning a bool.
 */
using DeviceIntegrator.Infrastructure.LocalDB.Structure;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public interface IEnsureOperationTableExists
    {
        bool CreateTableIfNotExists(DiLocalDbContext context);
    }
}
