/*
 * Value objects wrap the raw numbers and strings that go into printer commands. Each validates its
 * range through ContractValidation in its constructor, so an invalid value fails when created, not
 * when the command is built. Item is the one exception: it truncates instead of rejecting. Price,
 * Quantity, Sum and Percentage override ToString with rounding half away from zero and invariant
 * culture, so the decimal point is always '.'.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Validation;
using System.Globalization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire
{
	public sealed class Item : ValueObject<string>
	{
		private const int MAX_NAME_LENGTH = 19;

		public Item(string name)
		{
			// A name longer than 19 characters is cut silently: a 25-character name keeps its
			// first 19. A null name throws NullReferenceException on Length.
			Value = name.Length > MAX_NAME_LENGTH ? name.Substring(0, MAX_NAME_LENGTH) : name;
		}
	}

	public sealed class Price : ValueObject<decimal>
	{
		private static readonly decimal MIN_PRICE = 0;
		private static readonly decimal MAX_PRICE = 99999.99m;

		public Price(decimal amount)
		{
			// The range check runs on the raw amount before rounding. 99999.994 passes and prints
			// "99999.99", while 99999.995 fails even though it would round to 100000.00.
			ContractValidation.Equality.IsGreaterOrEqualThan(amount, MIN_PRICE, $"Price is too low (value: {amount}, min: {MIN_PRICE})");
			ContractValidation.Equality.IsLowerOrEqualThan(amount, MAX_PRICE, $"Price is too high (value: {amount}, max: {MAX_PRICE})");

			Value = amount;
		}

		public override string ToString() => Math.Round(Value, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Accepts up to three decimals (max 99999.999); ToString rounds half away from zero to three
	/// decimals.
	/// </summary>
	public sealed class Quantity : ValueObject<decimal>
	{
		private static readonly decimal MIN_QUANTITY = 0;
		private static readonly decimal MAX_QUANTITY = 99999.999m;

		public Quantity(decimal amount)
		{
			// Zero is accepted as a quantity. The upper check runs on the unrounded value, as it
			// does for Price.
			ContractValidation.Equality.IsGreaterOrEqualThan(amount, MIN_QUANTITY, $"Quantity is too low (value: {amount}, min: {MIN_QUANTITY})");
			ContractValidation.Equality.IsLowerOrEqualThan(amount, MAX_QUANTITY, $"Quantity is too high (value: {amount}, max: {MAX_QUANTITY})");

			Value = amount;
		}

		public override string ToString() => Math.Round(Value, 3, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
	}

	public sealed class Stand : ValueObject<short>
	{
		private const short MIN_STAND = 1;
		private const short MAX_STAND = 9;

		public Stand(short number)
		{
			// A stand number must lie between 1 and 9.
			ContractValidation.Equality.IsGreaterOrEqualThan(number, MIN_STAND, $"Stand number is too low (value: {number}, min: {MIN_STAND})");
			ContractValidation.Equality.IsLowerOrEqualThan(number, MAX_STAND, $"Stand number is too high (value: {number}, max: {MAX_STAND})");

			Value = number;
		}
	}

	public sealed class ItemGroup : ValueObject<short>
	{
		private const short MIN_GROUP = 1;
		private const short MAX_GROUP = 99;

		public ItemGroup(short number)
		{
			// An item group must lie between 1 and 99.
			ContractValidation.Equality.IsGreaterOrEqualThan(number, MIN_GROUP, $"Item group is too low w (value: {number}, min: {MIN_GROUP})");
			ContractValidation.Equality.IsLowerOrEqualThan(number, MAX_GROUP, $"Item group is too high (value: {number}, max: {MAX_GROUP})");

			Value = number;
		}
	}

	public sealed class TaxGroup : ValueObject<short>
	{
		private const short MIN_GROUP = 1;
		private const short MAX_GROUP = 8;

		public TaxGroup(short number)
		{
			// A tax group must lie between 1 and 8.
			ContractValidation.Equality.IsGreaterOrEqualThan(number, MIN_GROUP, $"Tax group is too low (value: {number}, min: {MIN_GROUP})");
			ContractValidation.Equality.IsLowerOrEqualThan(number, MAX_GROUP, $"Tax group is too high (value: {number}, max: {MAX_GROUP})");

			Value = number;
		}
	}

	public sealed class DepartmentNumber : ValueObject<short>
	{
		private const short MIN_DEPARTMENT = 1;
		private const short MAX_DEPARTMENT = 50;

		public DepartmentNumber(short number)
		{
			// A department number must lie between 1 and 50.
			ContractValidation.Equality.IsGreaterOrEqualThan(number, MIN_DEPARTMENT, $"Department number is too low (value: {number}, min: {MIN_DEPARTMENT})");
			ContractValidation.Equality.IsLowerOrEqualThan(number, MAX_DEPARTMENT, $"Department number is too high (value: {number}, max: {MAX_DEPARTMENT})");

			Value = number;
		}
	}

	public sealed class PaymentCode : ValueObject<short>
	{
		private const short MIN_CODE = 0;
		private const short MAX_CODE = 5;

		public PaymentCode(short code)
		{
			// A code must lie between 0 and 5. PaymentMethodMapper builds codes from configuration
			// and falls back to 0, so a configured value outside this range fails only when Map is
			// called.
			ContractValidation.Equality.IsBetween(code, MIN_CODE, MAX_CODE, $"Payment code is not valid (value: {code}, min: {MIN_CODE}, max: {MAX_CODE})");

			Value = code;
		}
	}

	public sealed class Sum : ValueObject<decimal>
	{
		/// <summary>
		/// Sum has no range check: negative and very large amounts are accepted as given.
		/// </summary>
		public Sum(decimal sum)
		{
			Value = sum;
		}

		public override string ToString() => Math.Round(Value, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
	}

	public sealed class Percentage : ValueObject<decimal>
	{
		private static readonly decimal MIN_PERCENTAGE = 0;
		private static readonly decimal MAX_PERCENTAGE = 99.99m;

		public Percentage(decimal percentage)
		{
			// A percentage must lie between 0 and 99.99.
			ContractValidation.Equality.IsGreaterOrEqualThan(percentage, MIN_PERCENTAGE, $"Percentage is too low (value: {percentage}, min: {MIN_PERCENTAGE})");
			ContractValidation.Equality.IsLowerOrEqualThan(percentage, MAX_PERCENTAGE, $"Percentage is too high (value: {percentage}, max: {MAX_PERCENTAGE})");

			Value = percentage;
		}

		public override string ToString() => Math.Round(Value, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
	}

	public sealed class Line : ValueObject<string>
	{
		private const int MAX_LENGTH = 24;

		public Line(string content)
		{
			// content.Length is read while the message is built, before the check runs, so null
			// content throws NullReferenceException. Otherwise the limit is 24 characters.
			ContractValidation.Strings.LengthIsUpTo(content, MAX_LENGTH, $"Line is too long (value: {content.Length}, max: {MAX_LENGTH})");

			Value = content;
		}
	}

	public sealed class FilePath : ValueObject<string>
	{
		public FilePath(string path, System.IO.Abstractions.IFileSystem fileSystem)
		{
			// The file only has to exist when this object is created. If it is deleted later, that
			// is not noticed.
			ContractValidation.Validate(() => fileSystem.File.Exists(path), $"File {path} not exist");

			Value = path;
		}
	}

	public sealed class PrinterSerialNumber : ValueObject<string>
	{
		public PrinterSerialNumber(string serialNumber)
		{
			// The serial number is stored without any check.
			Value = serialNumber;
		}
	}
}
