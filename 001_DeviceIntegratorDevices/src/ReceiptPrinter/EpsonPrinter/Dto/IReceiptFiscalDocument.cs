/*
 * Read-only shape of a fiscal receipt or report, exposing its identity, date, amount and the
 * employee and company text printed on it.
 */
using System;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto
{
    public interface IReceiptFiscalDocument
    {
        string Number { get; }

        DateTime Date { get; }

        Decimal Value { get; }

        bool IsReport { get; }

        string EmployeeName { get; }

        string CompanyName { get; }

        string CompanyDetails { get; }
    }
}
