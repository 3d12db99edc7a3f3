/*
 * One key-value pair attached to a receipt. ReceiptInfoId is the foreign key configured in
 * DiLocalDbContext, and ReceiptInfo navigates back to the owning row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DeviceIntegrator.Infrastructure.LocalDB.Structure
{
    public class ReceiptInfoAdditionalData
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }

        public int ReceiptInfoId { get; set; }

        public ReceiptInfo ReceiptInfo { get; set; }
    }
}
