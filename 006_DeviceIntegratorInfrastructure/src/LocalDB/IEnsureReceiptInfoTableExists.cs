/*
 * Creates the receipt info tables in the given context if they are missing.
 */
using DeviceIntegrator.Infrastructure.LocalDB.Structure;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public interface IEnsureReceiptInfoTableExists
    {
        void CreateTablesIfNotExist(DiLocalDbContext context);
    }
}
