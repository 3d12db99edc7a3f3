/*
 * Row of the Operation table, whose Id the database generates on insert. PrintReceiptDbService
 * fills ExValue0 to ExValue3 with ParamNum2, the transaction id, the device identity and the print
 * time text, and sets Status and Kind to 1.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DeviceIntegrator.Infrastructure.LocalDB.Structure
{
    public class Operation
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string Description { get; set; }

        public string ExValue0 { get; set; }

        public string ExValue1 { get; set; }

        public string ExValue2 { get; set; }

        public string ExValue3 { get; set; }

        public short Status { get; set; }

        public DateTime Created { get; set; }

        public long? CreatorId { get; set; }

        public short Kind { get; set; }
    }


}
