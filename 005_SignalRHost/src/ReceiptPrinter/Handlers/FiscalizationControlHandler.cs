/*
 * Registers receipts with an optional fiscalization control service and undoes that registration
 * when printing fails. Register turns a print request into a SendReceiptDto with per-rate tax
 * totals and gross totals, sends it, and returns the control code; when no control is configured,
 * it returns a response with a null code. Handle runs after a failed print: it records the
 * original control code, registers the receipt again with the refund flag reversed as a rollback,
 * adds that code too, and then always throws. The extension stores a control code in a
 * KeyValueStruct under a fixed key.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.FiscalizationControl;
using static DeviceIntegrator.Devices.FiscalizationControl.SendReceiptDto;
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using NLog;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

/// <summary>
/// Inputs for Handle: the control code from the earlier registration, the receipt that failed, its
/// result, whether it was a refund, and an optional exception to rethrow.
/// </summary>
public sealed class ProcessPrintFailedRequest
{
    public ProcessPrintFailedRequest(string receiptControlCode, PrintReceiptDto receiptDto,
        ReceiptResultDto receiptResult, bool isRefund, Exception exception = null)
    {
        IsRefund = isRefund;
        ReceiptControlCode = receiptControlCode;
        ReceiptDto = receiptDto;
        ReceiptResult = receiptResult;
        Exception = exception;
    }

    public bool IsRefund { get; }
    public string ReceiptControlCode { get; }
    public PrintReceiptDto ReceiptDto { get; }
    public ReceiptResultDto ReceiptResult { get; }
    public Exception Exception { get; }
}

public sealed class FiscalizationControlRequest
{
    public FiscalizationControlRequest(PrintReceiptDto printReceiptRequest, bool isRefund)
    {
        IsRefund = isRefund;
        PrintReceiptRequest = printReceiptRequest;
    }

    public PrintReceiptDto PrintReceiptRequest { get; }
    public bool IsRefund { get; }
}

public sealed class FiscalizationControlResponse
{
    public FiscalizationControlResponse(string controlCode)
    {
        ControlCode = controlCode;
    }

    public string ControlCode { get; }
}

[Dependency]
public sealed class FiscalizationControlHandler : IFiscalizationControlHandler
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IFiscalizationControlFactory _fiscalizationControlFactory;

    public FiscalizationControlHandler(IFiscalizationControlFactory fiscalizationControlFactory)
    {
        _fiscalizationControlFactory = fiscalizationControlFactory;
    }

    /// <summary>
    /// Never returns normally. The result's AdditionalData receives the original control code when
    /// it is not blank, then any rollback code. These codes travel either in a DeviceException
    /// built from the result or, when an exception was supplied, as the result serialized to JSON
    /// in that exception's Data under the result's type name.
    /// </summary>
    public void Handle(ProcessPrintFailedRequest input, IReceiptPrinter printer = null)
    {
        Logger.Debug("Handling failed print request {0}", input?.Dump());

        if (!string.IsNullOrWhiteSpace(input.ReceiptControlCode))
        {
            input.ReceiptResult.AdditionalData.Add(new KeyValueStruct().SetFiscalizationControlCode(
                input.ReceiptControlCode));
        }

        // A failing rollback is logged and swallowed, so the print failure is still the one that
        // gets thrown.
        KeyValueStruct rollbackCode = null;
        try
        {
            rollbackCode = RollbackRegistration(input);
        }
        catch (Exception e)
        {
            Logger.Error(e, "Rollback registration failed for request {0}", input.Dump());
        }

        if (rollbackCode != null)
        {
            input.ReceiptResult.AdditionalData.Add(rollbackCode);
        }

        if (input.Exception == null)
            throw DeviceException.CreateFromReceiptResult(input.ReceiptResult, printer);

        input.Exception.Data.Add(input.ReceiptResult.GetType().Name, JsonConvert.SerializeObject(input.ReceiptResult));

        throw input.Exception;
    }

    public FiscalizationControlResponse Register(FiscalizationControlRequest input)
    {
        try
        {
            Logger.Debug("Registering fiscalization control request {0}", input.Dump());
            var fiscalizationControl = _fiscalizationControlFactory.Create();

            if (!fiscalizationControl.HasValue)
            {
                Logger.Debug("Fiscalization control not configured.");
                return new FiscalizationControlResponse(null);
            }

            // Taxes from every line are grouped by rate and their calculated values summed; for a
            // refund, each sum is negated. Example: two taxes at rate 23 with values 2.30 and 4.60
            // give one entry with Rate 23 and Value 6.90, or -6.90 for a refund.
            var taxes = input.PrintReceiptRequest.Lines.SelectMany(x => x.Taxes)
                .Select(x => new { x.Value, x.CalculatedValue })
                .GroupBy(x => x.Value)
                .Select(grp =>
                    new Tax
                    {
                        Rate = grp.Key,
                        Value = grp.Sum(x => x.CalculatedValue) * (input.IsRefund ? -1 : 1)
                    })
                .ToList();

            var receiptId = input.PrintReceiptRequest.GetAdditionalField("ReceiptId");

            var receiptCreated = input.PrintReceiptRequest.GetAdditionalField("ReceiptCreated");

            var sendReceiptDto = new SendReceiptDto
            {
                ReceiptDate = receiptCreated,
                ReceiptId = receiptId,
                ReceiptType = input.PrintReceiptRequest.IsCopy() ? ReceiptType.Copy : ReceiptType.Normal,
                Vat = taxes
            };

            // For a refund, BruttoNegativeTotal is the sum of payment values and BruttoTotal is
            // its negation; for example, payments of 10 and 5 give 15 and -15. Otherwise,
            // BruttoNegativeTotal sums price times quantity over lines with negative prices (one
            // line at -2 times 3 gives -6), and BruttoTotal is the payment sum.
            if (input.IsRefund)
            {
                sendReceiptDto.BruttoNegativeTotal = input.PrintReceiptRequest.PaymentMethods.Sum(x => x.Value);
                sendReceiptDto.BruttoTotal = sendReceiptDto.BruttoNegativeTotal * decimal.MinusOne;
            }
            else
            {
                sendReceiptDto.BruttoNegativeTotal =
                    input.PrintReceiptRequest.Lines.Where(x => x.Price < 0).Sum(x => x.Price * x.Quantity);
                sendReceiptDto.BruttoTotal = input.PrintReceiptRequest.PaymentMethods.Sum(x => x.Value);
            }

            Logger.Debug("Sending receipt to fiscalization control {0}", sendReceiptDto.Dump());
            var controlCode = fiscalizationControl.Value.SendReceipt(sendReceiptDto);

            return new FiscalizationControlResponse(controlCode);
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to handle fiscalization request {0}", input.Dump());
            throw;
        }
    }

    /// <summary>
    /// Registers the same receipt with IsRefund reversed to offset the earlier registration. Copies
    /// are skipped and yield null. A null or blank control code also yields null, so nothing is
    /// added to the result.
    /// </summary>
    private KeyValueStruct RollbackRegistration(ProcessPrintFailedRequest input)
    {
        var response = input.ReceiptDto.IsCopy()
            ? null
            : Register(new FiscalizationControlRequest(input.ReceiptDto, !input.IsRefund));

        return string.IsNullOrWhiteSpace(response?.ControlCode)
            ? null
            : new KeyValueStruct().SetFiscalizationControlCode(response.ControlCode);
    }
}

public static class KeyValueStructFiscalizationControlExtensions
{
    /// <summary>
    /// Key under which a fiscalization control code is stored in a KeyValueStruct.
    /// </summary>
    private const string ControlCodeKey = "ControlCode";

    /// <summary>
    /// Sets the key and value on the given instance and returns that same instance, so it can be
    /// created and filled inline.
    /// </summary>
    public static KeyValueStruct SetFiscalizationControlCode(this KeyValueStruct @this, string controlCode)
    {
        @this.Key = ControlCodeKey;
        @this.Value = controlCode;

        return @this;
    }
}
