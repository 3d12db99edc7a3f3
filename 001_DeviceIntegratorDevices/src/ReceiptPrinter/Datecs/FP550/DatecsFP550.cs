/*
 * Turns printer operations into ordered lists of numbered commands with text parameters, and runs
 * them on the device through an external wrapper process. The factory only builds the lists: each
 * method returns one command, or a sequence such as open, lines, payments, close. The sender joins
 * the port, the line settings and every command number with its quoted parameters into one
 * argument string. It then starts the process, waits for it, and maps the exit code to the integer
 * its callers read as a status, a receipt number or a serial number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers.Process;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FP550;

/// <summary>
/// Immutable pair of a device command number and its parameter text, which is empty for commands
/// that take none.
/// </summary>
public class DatecsFP550Command
{
    public int Command { get; }
    public string Parameters { get; }

    public DatecsFP550Command(int cmd, string parameters)
    {
        Command = cmd;
        Parameters = parameters;
    }
}

[Dependency]
public class DatecsFP550CommandFactory : IDatecsFP550CommandFactory
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Longest item-name line sent; longer names are split over two lines of at most this many
    /// characters.
    /// </summary>
    private const int MaxLineLength = 42;
    /// <summary>
    /// Forces '.' as decimal separator whatever the current culture, so with "0.00" an amount of
    /// 12.5 is always sent as "12.50".
    /// </summary>
    private readonly NumberFormatInfo _nfi = new NumberFormatInfo { NumberDecimalSeparator = "." };

    public DatecsFP550CommandFactory() { }

    public IEnumerable<DatecsFP550Command> CreateOpenCashDrawerCommand()
    {
        return new List<DatecsFP550Command>
        {
            new DatecsFP550Command(106, "")
        };
    }

    /// <summary>
    /// The amount is signed by direction, e.g. 12.5 gives "+12.50,cash in", while a withdrawal of
    /// the same amount gives "-12.50,cash out" under the same command 70.
    /// </summary>
    public IEnumerable<DatecsFP550Command> CreateCashDepositCommand(ReportDto report)
    {
        return new List<DatecsFP550Command>
        {
            new DatecsFP550Command(70, "+" + report.Amount.ToString("0.00", _nfi) + ",cash in")
        };
    }

    /// <summary>
    /// Sends the same command and parameter as CreateShiftReportCommand; the day report differs
    /// only in parameter "1".
    /// </summary>
    public IEnumerable<DatecsFP550Command> CreateCashStateCommand()
    {
        return new List<DatecsFP550Command>
        {
            new DatecsFP550Command(69, "2")
        };
    }

    public IEnumerable<DatecsFP550Command> CreateCashWithdrawCommand(ReportDto report)
    {
        return new List<DatecsFP550Command>
        {
            new DatecsFP550Command(70, "-" + report.Amount.ToString("0.00", _nfi) + ",cash out")
        };
    }

    public IEnumerable<DatecsFP550Command> CreateDayReportCommand()
    {
        return new List<DatecsFP550Command>
        {
            new DatecsFP550Command(69, "1")
        };
    }

    public IEnumerable<DatecsFP550Command> CreateReceiptCommand(PrintReceiptDto printReceiptDto)
    {
        // A payment method missing from the list is replaced by an empty info object of that kind,
        // so the checks below need no null test.
        var cash = printReceiptDto.PaymentMethods.FirstOrDefault(x => x.PaymentMethod == ThermalPaymentMethod.Cash) ?? new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Cash };
        var card = printReceiptDto.PaymentMethods.FirstOrDefault(x => x.PaymentMethod == ThermalPaymentMethod.Card) ?? new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Card };

        var commands = new List<DatecsFP550Command>();

        // Открытие чека [48,0000,0001,I]
        commands.Add(new DatecsFP550Command(48, "1,0000,0001,I"));

        decimal total = 0;

        // Строки чека [49,Text,TaxGroup,Quantity,UnitPrice]
        foreach (var item in printReceiptDto.Lines)
        {
            string name = item.Name;
            // Both single and double quotes are stripped from the item name.
            name = Regex.Replace(name, "['\"]", string.Empty, RegexOptions.Compiled);

            string additionalLine = "";
            // A name of 100 characters becomes a first line of 42 and a second of 42; the last 16
            // are dropped.
            if (name.Length > MaxLineLength)
            {
                additionalLine = name.Substring(MaxLineLength);
                name = name.Substring(0, MaxLineLength);

                if (additionalLine.Length > MaxLineLength)
                    additionalLine = additionalLine.Substring(0, MaxLineLength);
            }

            // Running receipt total, later reduced by the cash and card amounts to find what is
            // still unpaid.
            total += item.Price * item.Quantity;

            // Parameter is name, optional newline plus second line, a tab, the VAT rate text, then
            // price and quantity with no separator after the rate, e.g. price 2.5 and quantity 2
            // end as "2.50*2".
            commands.Add(new DatecsFP550Command(49,
                $"{name}{(additionalLine.Length > 0 ? "\n" + additionalLine : "")}" +
                $"{'\t'}{item.VatRate}" +
                $"{item.Price.ToString("0.00", _nfi)}*{item.Quantity}"));
        }

        // Плащания [53,Payment]
        if (cash.Value >= 0.01m)
        {
            total -= cash.Value;
            commands.Add(new DatecsFP550Command(53, $"{'\t'}P{printReceiptDto.TotalCashPaid.Value.ToString("0.00", _nfi)}"));
        }

        if (card.Value >= 0.01m)
        {
            total -= card.Value;
            commands.Add(new DatecsFP550Command(53, $"{'\t'}C{card.Value.ToString("0.00", _nfi)}"));
        }

        if (total >= 0.01m)
        {
            Logger.Info($"DatecsFP550CommandFactory: Other payment: {total:0.00}");
            commands.Add(new DatecsFP550Command(53, $"{'\t'}I{total.ToString("0.00", _nfi)}"));
        }

        // Закриття чека [56]
        commands.Add(new DatecsFP550Command(56, ""));

        return commands;
    }

    public IEnumerable<DatecsFP550Command> CreateShiftReportCommand()
    {
        return new List<DatecsFP550Command>
        {
            new DatecsFP550Command(69, "2")
        };
    }

    /// <summary>
    /// Builds a non-fiscal printout: one command 42 per additional line, then a blank line and a
    /// "Member" line only when UserNumber parses as a positive integer.
    /// </summary>
    public IEnumerable<DatecsFP550Command> CreateUserConfirmationCommand(ReportDto report)
    {
        var commands = new List<DatecsFP550Command>();

        // Open non-fiscal receipt [38]
        commands.Add(new DatecsFP550Command(38, ""));

        // Additional lines
        foreach (var line in report.AdditionalLines)
        {
            commands.Add(new DatecsFP550Command(42, line));
        }

        // Add additional text
        if (int.TryParse(report.UserNumber, out int number) && number > 0)
        {
            commands.Add(new DatecsFP550Command(42, ""));
            commands.Add(new DatecsFP550Command(42, $"Member: {number}"));
        }

        // Close non-fiscal receipt [39]
        commands.Add(new DatecsFP550Command(39, ""));

        return commands;
    }

    public IEnumerable<DatecsFP550Command> CreateGetDeviceIdentityCommand()
    {
        return new List<DatecsFP550Command>
        {
            new DatecsFP550Command(90, "1")
        };
    }

    public IEnumerable<DatecsFP550Command> CreateCancelReceiptCommand()
    {
        return new List<DatecsFP550Command>
        {
            new DatecsFP550Command(57, "")
        };
    }
}

[Dependency]
public class DatecsFP550CommandSender : IDatecsFP550CommandSender
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    private readonly IDatecsFP550PrinterSettings _datecsFp550PrinterSettings;
    private readonly IProcessManager _processManager;

    public DatecsFP550CommandSender(
        IDatecsFP550PrinterSettings datecsFp550PrinterSettings,
        IProcessManager processManager)
    {
        _datecsFp550PrinterSettings = datecsFp550PrinterSettings;
        _processManager = processManager;
    }

    /// <summary>
    /// Sends the whole list in one process run, so a receipt's open, lines, payments and close
    /// reach the device together and in list order.
    /// </summary>
    public int SendCommand(IEnumerable<DatecsFP550Command> datecsCommand)
    {
        var startInfo = new ProcessStartInfo
        {
            CreateNoWindow = false,
            UseShellExecute = false,
            FileName = "FP550Wrapper.exe",
            WindowStyle = ProcessWindowStyle.Hidden
        };
        var sb = new StringBuilder();

        sb.Append($"{_datecsFp550PrinterSettings.Port} ");
        // The baud rate is followed by fixed no-parity, 8 data bits, 1 stop bit, e.g.
        // "9600,n,8,1".
        sb.Append($"{_datecsFp550PrinterSettings.BaudRate},n,8,1 ");
        foreach (var command in datecsCommand)
        {
            sb.Append($"{command.Command.ToString(CultureInfo.InvariantCulture)} ");
            // Each parameter is wrapped in double quotes to stay one argument, so any double quote
            // inside it is removed first.
            sb.Append("\"" + command.Parameters.Replace("\"", string.Empty) + "\" ");
        }

        startInfo.Arguments = sb.ToString();

        Logger.Info("DatecsFP550: before executing process. Arguments: " + startInfo.Arguments);
        try
        {
            using var process = _processManager.Create(startInfo);
            // Waits up to 110000 ms; if the process has not exited by then it is killed and an
            // exception is thrown.
            if (process.WaitForExit(110000))
            {
                Logger.Info("DatecsFP550: process returned with code: " + process.ExitCode);
                // Exit codes of 1000000 and above carry a value (1000042 returns 42); positive
                // codes below that are errors (5 returns -1000005); zero and negative codes come
                // back unchanged.
                return process.ExitCode >= 1000000 ? process.ExitCode - 1000000 : process.ExitCode > 0 ? -1000000 - process.ExitCode : process.ExitCode;
            }

            Logger.Error("DatecsFP550: not completed within 60s!");
            process.Kill();
            throw new Exception("DatecsFP550 process not completed within 60s");
        }
        catch (Exception e)
        {
            // Every failure, including the timeout above, reaches callers as a new exception whose
            // inner exception is the original.
            Logger.Error(e, "DatecsFP550: error");
            throw new Exception("DatecsFP550: error", e);
        }
    }
}
