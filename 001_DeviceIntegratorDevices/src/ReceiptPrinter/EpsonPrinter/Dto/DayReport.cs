/*
 * Carries a daily fiscal summary: money totals and payment counts per kind, plus a list of VAT
 * groups, stamped with the local current time. The full constructor derives Cash and CashCount by
 * taking income and outcome back out of the day's cash figures. It adds cash, card and other
 * together into Value. Both constructors start with an empty VAT group list, so VatGroups is not
 * null after construction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
public class DayReport : IReceiptFiscalDocument
{
    public DayReport()
    {
        Date = DateTime.Now;
        VatGroups = [];
    }

    public DayReport(
        long number, decimal totalCash, decimal totaldaycash, decimal card, decimal other, decimal income,
        decimal outcome, long cashCount, long cardCount, long otherCount,
        long incomeCount, long outcomeCount, string employeeName)
    {
        Date = DateTime.Now;
        Number = string.Format("{0:D5}", number);
        VatGroups = [];

        // Income is subtracted and outcome added back. For example, totaldaycash 500, income 100
        // and outcome 30 give a Cash of 430. totalCash is stored unchanged in TotalCash.
        Cash = totaldaycash - income + outcome;
        // Uses totaldaycash as passed in, not the adjusted Cash. With 500 cash, card 200 and other
        // 50, Value is 750.
        Value = totaldaycash + card + other;
        Card = card;
        Other = other;
        Income = income;
        Outcome = outcome;
        TotalCash = totalCash;

        // For example, cashCount 20, incomeCount 3 and outcomeCount 2 give a CashCount of 15. No
        // lower bound is applied to the result.
        CashCount = cashCount - incomeCount - outcomeCount;
        CardCount = cardCount;
        OtherCount = otherCount;
        IncomeCount = incomeCount;
        OutcomeCount = outcomeCount;

        EmployeeName = employeeName;
    }

    [DataMember]
    public long CashCount { get; set; }
    [DataMember]
    public long CardCount { get; set; }
    [DataMember]
    public long OtherCount { get; set; }
    [DataMember]
    public long IncomeCount { get; set; }
    [DataMember]
    public long OutcomeCount { get; set; }

    [DataMember]
    public decimal Cash { get; set; }
    [DataMember]
    public decimal Card { get; set; }
    [DataMember]
    public decimal Other { get; set; }
    [DataMember]
    public decimal Income { get; set; }
    [DataMember]
    public decimal Outcome { get; set; }
    [DataMember]
    public decimal TotalCash { get; set; }

    [DataMember]
    public string Number { get; set; }
    [DataMember]
    public DateTime Date { get; set; }
    [DataMember]
    public decimal Value { get; set; }
    public bool IsReport => true;

    [DataMember]
    public string EmployeeName { get; private set; }

    [DataMember]
    public string CompanyName { get; private set; }

    [DataMember]
    public string CompanyDetails { get; private set; }

    [DataMember]
    public List<VatGroup> VatGroups { get; set; }
}
