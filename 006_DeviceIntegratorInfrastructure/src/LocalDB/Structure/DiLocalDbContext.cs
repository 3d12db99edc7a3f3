/*
 * Entity Framework Core context for the local SQLite database, configured from the connection
 * string passed to its constructor.
 */
using Microsoft.EntityFrameworkCore;

namespace DeviceIntegrator.Infrastructure.LocalDB.Structure
{
    public class DiLocalDbContext : DbContext
    {
        private readonly string _connectionString;

        public DiLocalDbContext(string connectionString)
        {
            _connectionString = connectionString;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(_connectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Each additional data row belongs to one receipt through ReceiptInfoId.
            // ReceiptInfo.ReceiptInfoAdditionalData is the matching collection that
            // LoadRelatedEntities fills.
            modelBuilder.Entity<ReceiptInfoAdditionalData>()
          .HasOne(x => x.ReceiptInfo)
          .WithMany(x => x.ReceiptInfoAdditionalData)
          .HasForeignKey(x => x.ReceiptInfoId);
        }

        /// <summary>
        /// Each set property calls Set on every access rather than caching a field.
        /// </summary>
        public DbSet<Operation> Operation => Set<Operation>();

        public DbSet<ReceiptInfo> ReceiptInfo => Set<ReceiptInfo>();

        public DbSet<ReceiptInfoAdditionalData> ReceiptInfoAdditionalData => Set<ReceiptInfoAdditionalData>();


    }
}
