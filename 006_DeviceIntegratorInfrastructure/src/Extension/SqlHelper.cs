/*
 * Runs a raw SQL query through Dapper on an Entity Framework context's connection, mapping the
 * rows to T.
 */
using System.Collections.Generic;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace DeviceIntegrator.Infrastructure.Extension
{
    public static class SqlHelper
    {
        public static IEnumerable<T> ExecuteRawSqlQuery<T>(this DatabaseFacade databaseFacade, string query, object param = null)
        {
            // The command is created only to reach its Connection and Transaction, and is disposed
            // before returning.
            using (var dbCommand = databaseFacade.GetDbConnection().CreateCommand())
            {
                return dbCommand.Connection.Query<T>(query, param, dbCommand.Transaction);
            }
        }
    }
}
