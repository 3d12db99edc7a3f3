/*
 * Produces a shift summary report over a ReceiptStat. The parameterized constructor closes the
 * period and formats the number. Most amounts are read live from the stat, which is serialized as
 * "Summary". The parameterless constructor leaves _stat null, so the stat-based getters depend on
 * deserialization to fill it.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto
{
  [DataContract]
      public class ShiftReport : IReceiptFiscalDocument
    {
        [DataMember(Name = "Summary")]
        private readonly ReceiptStat _stat;

        public ShiftReport()
        {
        }

        public ShiftReport(ReceiptStat stat,long number,decimal total,string employeeName)
        {
            // The caller's ReceiptStat instance is stored and its End is set to now, so the
            // caller's object is changed too. The number is zero-padded to five digits, so 42
            // becomes "00042".
            _stat = stat;
            _stat.End = System.DateTime.Now;
            _number = string.Format("{0:D5}", number);
            TotalCash = total;
            EmployeeName = employeeName;
        }

        public decimal Cash
        {
            // Income and outcome are backed out of the cash sum. With CashSum 90, Income 20 and
            // Outcome 30, this gives 90 - 20 + 30 = 100.
            get { return (_stat.CashSum.Value - _stat.Income.Value) + _stat.Outcome.Value; }
        }

        public decimal Card
        {
            get { return _stat.CardSum.Value; }
        }

        public decimal Other
        {
            get { return _stat.OtherSum.Value; }
        }

        public decimal Income
        {
            get { return _stat.Income.Value; }
        }

        public decimal Outcome
        {
            get { return _stat.Outcome.Value; }
        }


        public decimal TotalShiftCash
        {
            get { return _stat.CashSum.Value; }
        }



        private string _number;
        [DataMember]
        public string Number
        {
            get { return _number; }
            internal set { _number = value; }
        }

        public string Employee => this.EmployeeName;

        public System.DateTime Date => this.End;

        /// <summary>
        /// Continuing that example, with Card 50 and Other 0, Value is 100 + 50 + 0 + 20 - 30 =
        /// 140.
        /// </summary>
        public decimal Value => this.Cash + this.Card + this.Other + this.Income - this.Outcome;

        [DataMember]
        public decimal TotalCash { get; set; }
        public bool IsReport => true;

        [DataMember]
        public string EmployeeName { get; private set; }

        [DataMember]
        public string CompanyName { get; private set; }

        [DataMember]
        public string CompanyDetails { get; private set; }

        public long Count => _stat.Count;

        public System.DateTime End => _stat.End;

        public System.DateTime Start => _stat.Start;
    }
}
