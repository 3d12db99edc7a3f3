// Stand-in for the fiscal printer behind the FiscalWire program: an open receipt, its total and what is
// paid of it, the cash in the drawer and the last receipt number.
using System.Globalization;

namespace FiscalWire;

public sealed class FiscalPrinter(string serial)
{
    private decimal? _total;
    private decimal _paid;
    private decimal _cash;
    private int _receiptNumber;

    public string Serial => serial;

    /// <summary>What the printer keeps between runs: the last receipt number and the cash in the drawer.</summary>
    public string Memory
    {
        get => FormattableString.Invariant($"{_receiptNumber};{_cash}");
        set
        {
            var parts = value.Split(';');
            _receiptNumber = int.Parse(parts[0], CultureInfo.InvariantCulture);
            _cash = decimal.Parse(parts[1], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Runs one command line: its answer line and, when it closes a receipt, the receipt's number.
    /// Ok: done; Er: a malformed field or a command out of sequence (a sale error cancels the receipt);
    /// No: a command this printer does not run.
    /// </summary>
    public (string Answer, string ClosedReceipt) Run(string line, int index)
    {
        var fields = line.Split(';');
        var head = fields[0].Split(',');
        string closed = null;
        var status = head.Length != 5 || !int.TryParse(head[1], out _) ? "Er" : head[0] switch
        {
            "S" => Sale(fields),
            "T" => Pay(fields, out closed),
            "I" => CashInOut(fields),
            "Z" => _total == null && fields.Length > 1 && fields[1] is "0" or "1" ? "Ok" : "Er",
            "X" => _total == null ? "Ok" : "Er",
            _ => "No",
        };
        return ($"{head[0]},{(head.Length > 1 ? head[1] : "")},{serial},{index},{status}", closed);
    }

    // S;<name>;<price>;<quantity>;<stand>;<item group>;<tax group 1-5>;...
    private string Sale(string[] f)
    {
        if (f.Length < 7 || f[1].Length == 0 || !Amount(f[2], out var price) || !Amount(f[3], out var quantity) || quantity == 0
            || !int.TryParse(f[6], out var tax) || tax is < 1 or > 5)
        {
            _total = null;
            return "Er";
        }
        _total = (_total ?? 0) + Math.Round(price * quantity, 2, MidpointRounding.AwayFromZero);
        return "Ok";
    }

    // T;<payment code 0-5>;<sum>: pays the open receipt (no code: cash; no sum: the rest); it closes once paid.
    private string Pay(string[] f, out string closed)
    {
        closed = null;
        var sum = _total - _paid ?? 0;
        if (_total == null || !int.TryParse(f.Length > 1 && f[1] != "" ? f[1] : "0", out var code) || code is < 0 or > 5
            || (f.Length > 2 && f[2] != "" && !Amount(f[2], out sum)))
            return "Er";
        if (code == 0)
            _cash += Math.Min(sum, _total.Value - _paid);
        _paid += sum;
        if (_paid >= _total)
        {
            closed = (++_receiptNumber).ToString("D6", CultureInfo.InvariantCulture);
            (_total, _paid) = (null, 0);
        }
        return "Ok";
    }

    // I;<0 in, 1 out>;<sum>: not within a receipt, and no more out than the drawer holds.
    private string CashInOut(string[] f)
    {
        if (_total != null || f.Length < 3 || f[1] is not ("0" or "1") || !Amount(f[2], out var sum) || (f[1] == "1" && sum > _cash))
            return "Er";
        _cash += f[1] == "0" ? sum : -sum;
        return "Ok";
    }

    private static bool Amount(string text, out decimal value) =>
        decimal.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value);
}
