/*
 * Creates the receipt additional data table in the given context if it is missing.
 */
using DeviceIntegrator.Infrastructure.LocalDB.Structure;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public interface IEnsureReceiptInfoAdditionalDataTableExists
    {
        void CreateTableIfNotExists(DiLocalDbContext context);
    }
}
