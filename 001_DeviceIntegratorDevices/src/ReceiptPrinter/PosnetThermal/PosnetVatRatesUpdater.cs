/*
 * Reads the current VAT rates from IVatRatesProvider and checks that there are between one and
 * seven of them. It logs them, opens the requested printer port and writes one command holding a
 * value for each symbol A to G. SerializeVatRates fills in symbols the provider lacks with
 * NotActiveVatRate and turns a zero rate on E into NotFiscalVatRate. The printer's error state is
 * checked before and after the write. Any exception is logged and swallowed, so callers get no
 * sign of failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NLog;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.PosCommunication;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    [Dependency]
    public sealed class PosnetVatRatesUpdater : IPosnetVatRatesUpdater
    {
        /// <summary>
        /// Declaration order sets the order of the values in the command, because Enum.GetValues
        /// returns them in ascending numeric order, here A to G.
        /// </summary>
        public enum VatRateSymbol
        {
            A,
            B,
            C,
            D,
            E,
            F,
            G
        }

        /// <summary>
        /// Matches the seven symbols in VatRateSymbol; a provider result with more rates is
        /// rejected before the port is opened.
        /// </summary>
        private const int MaxNumberOfAvailableVatRates = 7;
        /// <summary>
        /// Both markers are 100 or more, so they are written as whole numbers rather than as
        /// percentages with two decimals.
        /// </summary>
        private const int NotFiscalVatRate = 100;
        private const int NotActiveVatRate = 101;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IPrinterConnectionProvider _printerConnectionProvider;
        private readonly IVatRatesProvider _vatRatesProvider;
        private readonly IPosnetErrorHandlingProvider _posnetErrorHandlingProvider;

        public PosnetVatRatesUpdater(IPrinterConnectionProvider printerConnectionProvider, IVatRatesProvider vatRatesProvider, IPosnetErrorHandlingProvider posnetErrorHandlingProvider)
        {
            _printerConnectionProvider = printerConnectionProvider;
            _vatRatesProvider = vatRatesProvider;
            _posnetErrorHandlingProvider = posnetErrorHandlingProvider;
        }

        public void UpdateVatRates(UpdateVatRatesRequest request)
        {
            try
            {
                var provideVatRatesResult = _vatRatesProvider.Provide();
                // All four checks on the provider's result run before any connection is made; the
                // result's own text is used as the message when it is invalid.
                ContractValidation.Validate(() => provideVatRatesResult.IsValid, provideVatRatesResult.ToString());
                ContractValidation.IsNotNull(provideVatRatesResult.Outcome, "No VAT rate has been provided.");
                ContractValidation.Equality.IsGreaterThan(provideVatRatesResult.Outcome.Count, 0, "No VAT rate has been provided.");
                ContractValidation.Equality.IsLowerOrEqualThan(provideVatRatesResult.Outcome.Count, MaxNumberOfAvailableVatRates, $"Only {MaxNumberOfAvailableVatRates} VAT rates are available.");

                // Produces, for example, "A:23 | B:8" for two rates.
                var vatRatesStr = string.Join(" | ", provideVatRatesResult.Outcome.Select(x => $"{x.Symbol}:{x.Value}"));
                Logger.Info($"{nameof(PosnetVatRatesUpdater)}.{nameof(UpdateVatRates)}:: Downloaded VAT rates: {vatRatesStr}.");

                var port = _printerConnectionProvider.Connect(request.PrinterPort);

                // The error state is checked and any bytes already waiting on the port are read
                // off before the new command is written.
                _posnetErrorHandlingProvider.CheckError(port);
                ThermalCommandHelper.ReadExisting(port);

                var textVatRates = SerializeVatRates(provideVatRatesResult.Outcome);
                // The year is written with two digits, while month and day are plain integers with
                // no padding.
                var command = $"7 ; {request.Date:yy}; {request.Date.Month}; {request.Date.Day} $p {textVatRates} /";

                Logger.Info($"{nameof(PosnetVatRatesUpdater)}.{nameof(UpdateVatRates)}:: Send command to the printer: {command}.");

                var snd = ThermalCommandHelper.CreateCommand(command, true);
                port.Write(snd, 0, snd.Length);

                // Checked again after the write, so any error from this command is caught.
                _posnetErrorHandlingProvider.CheckError(port);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{nameof(PosnetVatRatesUpdater)}.{nameof(UpdateVatRates)}:: Failed to update VAT rates.");
            }
        }

        /// <summary>
        /// Example: with A=23, B=8, C=5 and E=0 from the provider, this yields "23.00 / 8.00 / 5.00
        /// / 101 / 100 / 101 / 101". D, F and G are missing and become 101; E is zero and becomes
        /// 100. Symbols are matched case-sensitively, rates with symbols outside A to G are
        /// ignored, and with duplicates the first one wins.
        /// </summary>
        private string SerializeVatRates(ICollection<VatRate> currentVatRates)
        {
            var vatRatesList = new List<VatRate>();
            foreach (var vr in Enum.GetValues(typeof(VatRateSymbol)).Cast<VatRateSymbol>().Select(x => x.ToString()).ToList())
            {
                var currentVatRate = currentVatRates
                                    .FirstOrDefault(x => string.Equals(x.Symbol, vr, StringComparison.InvariantCulture))
                                ?? new VatRate(vr, NotActiveVatRate);
                // Only E is remapped; a zero rate on any other symbol stays 0 and is written as
                // "0".
                if (currentVatRate.Value == 0m)
                {
                    if (string.Equals(currentVatRate.Symbol, VatRateSymbol.E.ToString(), StringComparison.InvariantCulture))
                    {
                        currentVatRate = new VatRate(currentVatRate.Symbol, NotFiscalVatRate);
                    }
                }
                vatRatesList.Add(currentVatRate);
            }

            return string.Join(" / ", vatRatesList.Select(x =>
            {
                // Ordinary rates get two decimals; zero and the two markers are written as
                // integers, and the cast drops any fraction.
                if (!(x.Value >= NotFiscalVatRate) && x.Value != 0m)
                {
                    // The format uses the invariant culture, so the decimal separator is always
                    // a dot.
                    return x.Value.ToString("0.00", CultureInfo.InvariantCulture);
                }

                return ((int)x.Value).ToString();
            }));
        }
    }
}
