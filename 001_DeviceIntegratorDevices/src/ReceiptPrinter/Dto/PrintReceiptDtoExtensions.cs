/*
 * Reads and writes flags and values kept as key-value entries in a receipt DTO's AdditionalData
 * list, so callers can ask whether a receipt is a refund, a copy, non-fiscal or linked to
 * commercial documents without scanning the list themselves. Each lookup takes the first entry
 * whose key matches, by exact key or, for the commercial-document helpers, by key prefix.
 * MarkAsRefund is the only method that adds to the list, and IsCopy also copies a cashier
 * identifier onto the DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public static class PrintReceiptDtoExtensions
    {
        /// <summary>
        /// MarkAsRefund and IsRefund share this key, so the flag one writes is the flag the other
        /// reads.
        /// </summary>
        private const string IsRefundKey = "IsRefund";

        public static IOptional<string> GetCustomReceiptNumber(this PrintReceiptDto dto)
        {
            // A null or empty list returns None before any lookup; an entry holding only
            // whitespace also returns None below.
            if (dto.AdditionalData?.Any() != true) return Optional<string>.None();

            var item = dto.AdditionalData.FirstOrDefault(x => "ReceiptNumber".Equals(x.Key, StringComparison.InvariantCulture))?.Value;

            return !string.IsNullOrWhiteSpace(item)
                ? Optional<string>.Some(item)
                : Optional<string>.None();
        }

        public static bool IsPaidByCashOnlyAndChangeHasToBeGiven(this PrintReceiptDto receiptDto)
        {
            // True only for exactly one payment, of type Cash, whose value differs from
            // TotalCashPaid; e.g. a cash payment of 80 with TotalCashPaid 100 gives true, and a
            // null TotalCashPaid counts as 0. An empty list passes All but fails the count check.
            return receiptDto.PaymentMethods.All(x => x.PaymentMethod == ThermalPaymentMethod.Cash) &&
                   receiptDto.PaymentMethods.Count == 1 &&
                   receiptDto.TotalCashPaid.GetValueOrDefault() != receiptDto.PaymentMethods.First().Value;
        }

        public static void MarkAsRefund(this PrintReceiptDto receiptDto)
        {
            var item = receiptDto.AdditionalData.FirstOrDefault(x => IsRefundKey.Equals(x.Key));
            if (item == null)
            {
                item = new KeyValueStruct
                {
                    Key = IsRefundKey,
                    Value = true.ToString(),
                };

                receiptDto.AdditionalData.Add(item);
            }

            // Runs for new and existing entries alike, so an earlier "False" is overwritten with
            // "True", which IsRefund parses back.
            item.Value = true.ToString();
        }

        public static bool IsRefund(this PrintReceiptDto receiptDto)
        {
            // A missing entry defaults to "false" and an unparsable value returns false, so only
            // text that bool.TryParse reads as true marks a refund.
            var val = receiptDto.AdditionalData.FirstOrDefault(x => IsRefundKey.Equals(x.Key))?.Value ?? "false";

            if (!bool.TryParse(val, out var returnVal))
            {
                return false;
            }

            return returnVal;
        }

        /// <summary>
        /// Every line with a zero VAT rate, or every line with a zero amount, makes the receipt
        /// non-fiscal; an empty Lines collection makes both tests true.
        /// </summary>
        public static bool NotFiscal(this PrintReceiptDto receiptDto) => receiptDto.Lines.All(x => x.VatRateValue == decimal.Zero) ||
                                                                         receiptDto.Lines.All(x => x.Amount == decimal.Zero);

        public static bool ShouldDownloadAndPrint(this PrintReceiptDto dto)
        {
            return dto.AdditionalData.Any(x => x.Key.StartsWith("CommercialDoc"));
        }

        public static long BigFormatDocumentId(this PrintReceiptDto dto)
        {
            // The key is matched by prefix; a missing entry or a value that is not a valid long
            // leaves value at 0. SmallFormatDocumentId works the same way.
            long.TryParse(
                dto.AdditionalData.FirstOrDefault(x => x.Key.StartsWith("CommercialDocBigFormatId"))?.Value ?? string.Empty,
                out var value);

            return value;
        }

        public static long SmallFormatDocumentId(this PrintReceiptDto dto)
        {
            long.TryParse(
                dto.AdditionalData.FirstOrDefault(x => x.Key.StartsWith("CommercialDocSmallFormatId"))?.Value ?? string.Empty,
                out var value);

            return value;
        }

        public static bool IsCopy(this PrintReceiptDto dto)
        {
            return dto.IsCopy(out _, out _);
        }

        public static bool IsCopy(this PrintReceiptDto dto, out string receiptNumber)
        {
            return dto.IsCopy(out receiptNumber, out _);
        }

        public static bool IsCopy(this PrintReceiptDto dto, out DateTime? date)
        {
            return dto.IsCopy(out _, out date);
        }

        public static bool IsCopy(this PrintReceiptDto dto, out string receiptNumber, out DateTime? date)
        {
            receiptNumber = string.Empty;
            date = default;

            var isCopy = false;

            var item = dto.AdditionalData.FirstOrDefault(x => "IsCopy".Equals(x.Key));
            if (item != null)
            {
                // bool.Parse throws on text other than true or false; a null value reads as false.
                isCopy = bool.Parse(item.Value ?? "false");
            }

            // The receipt number, print date and cashier are read only for copies; otherwise the
            // outputs keep their empty defaults.
            if (isCopy)
            {
                item = dto.AdditionalData.FirstOrDefault(x => "ReceiptNumber".Equals(x.Key));
                if (item != null)
                {
                    receiptNumber = item.Value;
                }

                item = dto.AdditionalData.FirstOrDefault(x => "PrintDate".Equals(x.Key));
                if (item != null)
                {
                    // DateTime.Parse uses the current culture and throws if the text is not a
                    // date.
                    date = DateTime.Parse(item.Value);
                }

                item = dto.AdditionalData.FirstOrDefault(x => "CashierIdentifier".Equals(x.Key));
                if (item != null)
                {
                    // Every IsCopy overload overwrites the DTO's CashierIdentifier when the
                    // receipt is a copy and this entry exists.
                    dto.CashierIdentifier = item.Value;
                }
            }
            
            return isCopy;
        }

        public static string GetAdditionalField(this PrintReceiptDto dto, string fieldName)
        {
            // Throws when the list is null or empty, and again below when no key matches;
            // GetAdditionalFieldOrDefault returns null in both cases.
            if (dto.AdditionalData == null || !dto.AdditionalData.Any())
            {
                throw new Exception($"AdditionalData are empty on receipt for transaction {dto.TransactionId}");
            }

            var item = dto.AdditionalData.FirstOrDefault(x => string.Equals(x.Key, fieldName, StringComparison.InvariantCulture));

            if (item == null)
            {
                throw new Exception($"Field with name '{fieldName}' not found on on receipt for transaction {dto.TransactionId}");
            }

            return item.Value;
        }
        
        public static string GetAdditionalFieldOrDefault(this PrintReceiptDto dto, string fieldName)
        {
            if (dto.AdditionalData == null || !dto.AdditionalData.Any())
            {
                return null;
            }

            var item = dto.AdditionalData.FirstOrDefault(x => string.Equals(x.Key, fieldName, StringComparison.InvariantCulture));

            return item?.Value;
        }
    }
}
