/*
 * Row for one receipt print attempt, keyed by a database-generated Id and looked up by
 * TransactionId. PosNetReceiptValidator compares ParamNum1 with ParamNum2. PrintTime, ConfirmTime
 * and DeviceIdentity are filled when a print is confirmed.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DeviceIntegrator.Infrastructure.LocalDB.Structure
{
    public class ReceiptInfo
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string TransactionId { get; set; }

        public string ParamNum1 { get; set; }

        public string? ParamNum2 { get; set; }

        public string DeviceIdentity { get; set; }

        // 0 = Rozpoczeto
        // 1 = Wydrukowano pomyślnie
        // 2 = Błąd
        public short Status { get; set; }

        public DateTime PrintRequestTime { get; set; }

        public DateTime? PrintTime { get; set; }

        public DateTime? ConfirmTime { get; set; }

        public List<ReceiptInfoAdditionalData> ReceiptInfoAdditionalData { get; set; }

        public virtual List<KeyValueStruct> GetAdditionalData()
        {
            // Copies each linked row into a KeyValueStruct. If ReceiptInfoAdditionalData is null,
            // Select throws.
            return ReceiptInfoAdditionalData.Select(receiptInfoAdditionalData => new KeyValueStruct(){Key = receiptInfoAdditionalData.Key, Value = receiptInfoAdditionalData.Value}).ToList();
        }
    }
}
