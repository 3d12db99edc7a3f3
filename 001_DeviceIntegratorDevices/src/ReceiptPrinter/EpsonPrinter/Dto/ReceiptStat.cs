/*
 * Accumulates payment sums for a period that starts at construction time. Cash, card and other
 * sales are added through Add. AddIncome and AddOutcome also adjust the cash bucket, so CashSum
 * reflects net cash in hand.
 */
using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
 public class ReceiptStat
{
    [DataMember]
    public DateTime Start { get; set; }
    [DataMember]
    public DateTime End { get; set; }
    [DataMember]
    public string Employee { get; set; }
    [DataMember]
    public ReceiptPaymentData CashSum { get; set; }
    [DataMember]
    public ReceiptPaymentData CardSum { get; set; }
    [DataMember]
    public ReceiptPaymentData OtherSum { get; set; }
    [DataMember]
    public ReceiptPaymentData Income { get; set; }
    [DataMember]
    public ReceiptPaymentData Outcome { get; set; }

    public ReceiptStat()
    {
        Start = DateTime.Now;
        CardSum = new ReceiptPaymentData();
        CashSum = new ReceiptPaymentData();
        OtherSum = new ReceiptPaymentData();
        Income = new ReceiptPaymentData();
        Outcome = new ReceiptPaymentData();
    }

    /// <summary>
    /// For example, Add(Cash, 100), AddIncome(20) and AddOutcome(30) leave CashSum.Value at 90 and
    /// CashSum.Count at 3.
    /// </summary>
    public void AddIncome(decimal value)
    {
        Income.Value += value;
        Income.Count++;
        CashSum.Value += value;
        CashSum.Count++;
    }

    public void AddOutcome(decimal value)
    {
        Outcome.Value += value;
        Outcome.Count++;
        // An outcome lowers the cash value but still increments the cash count.
        CashSum.Value -= value;
        CashSum.Count++;
    }

    public void Add(PaymentType type,decimal value)
    {
        var item = GetItem(type);

        item.Count++;
        item.Value += value;
    }

    private ReceiptPaymentData GetItem(PaymentType type)
    {
        switch (type)
        {
            case PaymentType.Cash:
                return CashSum;
            case PaymentType.Card:
                return CardSum;
            case PaymentType.Other:
                return OtherSum;
        }

        // Any PaymentType other than Cash, Card or Other throws here, and no count or value is
        // changed.
        throw new ArgumentOutOfRangeException(nameof(type));
    }
    /// <summary>
    /// No method in this class updates this Count. It changes only when set directly or through
    /// deserialization.
    /// </summary>
    [DataMember]
    public long Count { get; set; }
}
