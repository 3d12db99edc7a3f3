/*
 * Creates the ReceiptInfoAdditionalData table when it is missing. Each row is a key and value pair
 * tied to one ReceiptInfo row through ReceiptInfoId. Unlike the Operation check, errors here are
 * logged and then rethrown to the caller.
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
public class EnsureReceiptInfoAdditionalDataTableExists : IEnsureReceiptInfoAdditionalDataTableExists
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public void CreateTableIfNotExists(DiLocalDbContext context)
    {
        try
        {
            Logger.Debug("Checking if ReceiptInfoAdditionalData table exists.");
            // A result of 0 means no table of this exact name exists. An existing table is kept as
            // it is, whatever its columns.
            if (context.Database.ExecuteRawSqlQuery<int>("SELECT count(*) FROM sqlite_master WHERE type='table' AND name='ReceiptInfoAdditionalData'").Single() == 0)
            {
                Logger.Debug("ReceiptInfoAdditionalData table do not exists.");
                CreateTable(context);
            }
            else
            {
                Logger.Debug("ReceiptInfoAdditionalData table exists.");
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on checking if the ReceiptInfoAdditionalData table exists");
            // Rethrowing lets the caller abandon its later steps; in DbManager that skips the
            // journal-mode switch.
            throw;
        }
    }

    private void CreateTable(DiLocalDbContext context)
    {
        Logger.Debug("Creating ReceiptInfoAdditionalData table.");
        // The foreign key refers to ReceiptInfo(Id), which is why DbManager runs the ReceiptInfo
        // check first.
        context.Database.ExecuteSqlRaw(@"create table ReceiptInfoAdditionalData
                (
                    [Id] INTEGER not null primary key AUTOINCREMENT,
                    [Key] nvarchar(100) not null,
                    [Value] nvarchar(100) not null,
                    [ReceiptInfoId] bigint not null,
                    CONSTRAINT FK_ReceiptInfo FOREIGN KEY (ReceiptInfoId) REFERENCES ReceiptInfo(Id)
                );");
    }
}
