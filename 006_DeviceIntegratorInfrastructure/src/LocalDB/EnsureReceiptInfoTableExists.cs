/*
 * Keeps the ReceiptInfo table present and in its current shape. A missing table is created, and a
 * table whose stored definition lacks TransactionId is dropped and created again. Both steps log
 * errors and rethrow them.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using Microsoft.EntityFrameworkCore;
using NLog;
using System;
using System.Linq;

namespace DeviceIntegrator.Infrastructure.LocalDB;

[Dependency(LifetimeScope = LifetimeScope.Singleton)]
public class EnsureReceiptInfoTableExists : IEnsureReceiptInfoTableExists
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public EnsureReceiptInfoTableExists()
    {
    }

    /// <summary>
    /// Order matters here. The existence check runs first, so on a fresh file the column check
    /// finds the new TransactionId column and leaves the table alone.
    /// </summary>
    public void CreateTablesIfNotExist(DiLocalDbContext context)
    {
        CheckIfTableExists(context);
        CheckIfTransactionIdColumnExists(context);
    }

    private void CheckIfTableExists(DiLocalDbContext context)
    {
        try
        {
            Logger.Debug("Checking if ReceiptInfo table exists.");
            if (context.Database.ExecuteRawSqlQuery<int>("SELECT count(*) FROM sqlite_master WHERE type='table' AND name='ReceiptInfo'").Single() == 0)
            {
                Logger.Debug("ReceiptInfo table do not exists.");
                CreateTable(context);
            }
            else
            {
                Logger.Debug("ReceiptInfo table exists.");
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on checking if the ReceiptInfo table exists");
            throw;
        }
    }

    private void CheckIfTransactionIdColumnExists(DiLocalDbContext context)
    {
        try
        {
            Logger.Debug("Checking if ReceiptInfo.TransactionId column exists.");
            // The LIKE test matches the SQL text of every sqlite_master entry for the table, index
            // definitions included. SQLite's LIKE ignores ASCII case. For example, a table created
            // without the column gives 0 and triggers the rebuild.
            if (context.Database
                    .ExecuteRawSqlQuery<int>("SELECT count(*) FROM sqlite_master WHERE tbl_name = 'ReceiptInfo' AND sql LIKE '%TransactionId%'").Single() ==
                0)
            {
                Logger.Debug("ReceiptInfo.TransactionId column do not exists.");
                // Dropping discards every existing ReceiptInfo row; the table comes back empty
                // with the new schema.
                DropTable(context);
                CreateTable(context);
            }
            else
            {
                Logger.Debug("ReceiptInfo.TransactionId table exists.");
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on checking if ReceiptInfo.TransactionId column do exists");
            throw;
        }
    }

    private void CreateTable(DiLocalDbContext context)
    {
        Logger.Debug("Creating ReceiptInfo table.");
        // TransactionId is not null, so every insert has to supply it.
        context.Database.ExecuteSqlRaw(@"CREATE TABLE ReceiptInfo
                (
                    Id INTEGER not null primary key AUTOINCREMENT,
                    TransactionId nvarchar(255) not null,
                    ParamNum1 nvarchar(1000) null,
                    ParamNum2 nvarchar(1000) null,
                    DeviceIdentity nvarchar(1000) null,
                    Status smallint not null,
                    PrintRequestTime datetime not null,
                    PrintTime datetime null,
                    ConfirmTime datetime null
                );");
    }

    private void DropTable(DiLocalDbContext context)
    {
        Logger.Debug("Dropping ReceiptInfo table.");
        context.Database.ExecuteSqlRaw(@"DROP TABLE ReceiptInfo");
    }
}
