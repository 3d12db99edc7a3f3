/*
 * Each command class formats one text line for the fiscal printer: a single-letter code, the fixed
 * header "1,______,_,__;", then semicolon-separated fields. Field values come from the value
 * objects in FiscalWireCommandValues, which validate their ranges at construction, so Build only
 * formats them. Enum fields go out as their integer through ToInt. CommandsFileBuilder later
 * writes each built line into the command file.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using System.Globalization;
using System.IO.Abstractions;
using System.Text;
using static DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.EcrDiscountSurchargeCommand;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire
{
	public sealed class EcrPaymentCommand : ICommand
	{
		private readonly PaymentCode _paymentCode;
		private readonly Sum _sum;

		public EcrPaymentCommand(PaymentCode paymentCode, Sum sum)
		{
			_paymentCode = paymentCode;
			_sum = sum;
		}

		/// <summary>
		/// The sum is rounded half away from zero and then forced to two decimals with invariant
		/// culture. So 12.5 becomes "12.50" and 3.005 becomes "3.01", unlike Sum.ToString, which
		/// has no fixed format.
		/// </summary>
		public string Build()
		{
			return $"T,1,______,_,__;{_paymentCode};{Math.Round(_sum.Value, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture)};;;;";
		}
	}

	public sealed class EcrDiscountSurchargeCommand : ICommand
	{
		public enum Type
		{
			Surcharge = 0, Discount = 1
		}

		private readonly Type _type;
		private readonly Percentage _percentage;

		public EcrDiscountSurchargeCommand(Type type, Percentage percentage)
		{
			_type = type;
			_percentage = percentage;
		}

		public string Build()
		{
			// The percentage goes through Percentage.ToString, rounded to two decimals. For
			// example, Discount with 10.005 gives "C,1,______,_,__;1;10.01;;;;".
			return $"C,1,______,_,__;{_type.ToInt()};{_percentage};;;;";
		}
	}

	public sealed class EcrPrintTextCommand : ICommand
	{
		private const int MAX_LINES = 5;

		private readonly Line[] _lines;

		public EcrPrintTextCommand(Line[] lines)
		{
			// The interpolated message reads lines.Length before the check runs, so a null array
			// throws NullReferenceException instead of failing validation.
			ContractValidation.Equality.IsLowerOrEqualThan(lines.Length, MAX_LINES, $"You want print too many lines (value: {lines.Length} max: {MAX_LINES})");

			_lines = lines;
		}

		public string Build()
		{
			var builder = new StringBuilder();

			builder.Append("P,1,______,_,__;");
			builder.AppendRangeWithSeparator(_lines.Select(x => x.Value), ';');
			// The padding adds MAX_LINES minus the count of given lines in extra semicolons: two
			// lines add three, five lines add none. This keeps the field count the same whatever
			// the number of lines.
			builder.AppendCharTimes(';', MAX_LINES - _lines.Length);

			return builder.ToString();
		}
	}

	public sealed class EcrCashInOutSumsCommand : ICommand
	{
		public enum Type
		{
			CashIn = 0,
			CashOut = 1
		}

		private readonly Type _type;
		private readonly Sum _sum;

		public EcrCashInOutSumsCommand(Type type, Sum sum)
		{
			_type = type;
			_sum = sum;
		}

		public string Build()
		{
			// Sum.ToString has no fixed format, so the digits after the point follow the decimal's
			// scale. For example, 5m is written as "5".
			return $"I,1,______,_,__;{_type.ToInt()};{_sum};;;;";
		}
	}

	public sealed class EcrAllowKeyboardInputCommand : ICommand
	{
		public string Build()
		{
			return "F,1,______,_,__;";
		}
	}

	public sealed class EcrForbidKeyboardInputCommand : ICommand
	{
		public string Build()
		{
			return "H,1,______,_,__;";
		}
	}

	public sealed class EcrOpenOfOfficialReceiptCommand : ICommand
	{
		private const int MAX_LINES = 5;

		private readonly Line[] _lines;

		public EcrOpenOfOfficialReceiptCommand(Line[] lines)
		{
			ContractValidation.Equality.IsLowerOrEqualThan(lines.Length, MAX_LINES, $"You want print too many lines (value: {lines.Length} max: {MAX_LINES})");

			_lines = lines;
		}

		public string Build()
		{
			var builder = new StringBuilder();

			builder.Append("Y,1,______,_,__;");
			builder.AppendRangeWithSeparator(_lines.Select(x => x.Value), ';');
			// The padding works as in EcrPrintTextCommand but with the Y code: three lines get two
			// extra semicolons.
			builder.AppendCharTimes(';', MAX_LINES - _lines.Length);

			return builder.ToString();
		}
	}

	public sealed class EcrGenerateZReportCommand : ICommand
	{
		public enum Type
		{
			CashState = 0,
			DailyFinancialReport = 1
		}

		private readonly Type _type;

		public EcrGenerateZReportCommand(Type type)
		{
			_type = type;
		}

		public string Build()
		{
			// Like the other enums here, _type goes out as its integer value, so the field carries
			// 0 (CashState) or 1 (DailyFinancialReport).
			return $"Z,1,______,_,__;{_type.ToInt()};";
		}
	}

	public sealed class EcrGenerateShiftFinancialReportCommand : ICommand
	{
		public string Build()
		{
			return "X,1,______,_,__;";
		}
	}

	public sealed class EcrDuplicateReceiptCommand : ICommand
	{
		public string Build()
		{
			return "D,1,______,_,__;";
		}
	}

	public sealed class EcrBeepCommand : ICommand
	{
		public string Build()
		{
			return "B,1,______,_,__;";
		}
	}
}
