/*
 * Reads a configuration string of name:number pairs once, in the constructor, and keeps a
 * dictionary from ThermalPaymentMethod to the printer's payment code. The whole string must first
 * match PAYMENT_METHOD_STRING_VALIDATOR. Each pair is then split on ':' and parsed, and any bad
 * pair throws ContractValidationException, so the mapper cannot be created from bad configuration.
 * Map turns a method into a PaymentCode and falls back to code 0 for methods that are not
 * configured.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using System.Text.RegularExpressions;
using static DeviceIntegrator.Devices.ReceiptPrinter.Dto.ThermalPaymentMethod;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire
{
	[Dependency]
	public sealed class PaymentMethodMapper : IPaymentMethodMapper
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The pattern is anchored at both ends, so any stray character anywhere rejects the whole
		/// string. An example that passes is "Cash:1;Card:2".
		/// </summary>
		private const string PAYMENT_METHOD_STRING_VALIDATOR = @"^(\w+:\d+;?)+$";
		private const string PAYMENT_METHOD_SPLITTER = @"\w+:\d+";
		private const char PAYMENT_METHOD_SEPARATOR = ':';
		private const int PAYEMT_METHOD_ENUM_STRING = 0;
		private const int PAYEMT_METHOD_MAPPING_STRING = 1;

		private readonly IPaymentMethodSettings _settings;
		private readonly Dictionary<Dto.ThermalPaymentMethod, short> _mappings = new Dictionary<Dto.ThermalPaymentMethod, short>();
		
		public PaymentMethodMapper(IPaymentMethodSettings settings)
		{
			_settings = settings;
			ContractValidation.Validate(
				() => Regex.IsMatch(_settings.PaymentMethodConfiguration, PAYMENT_METHOD_STRING_VALIDATOR), "Configuration string not in correct format check format in POS web correct format should be \"ThermalPaymentMethod.Value:Int;ThermalPaymentMethod.Value:Int;..\"");

			foreach (Match match in Regex.Matches(_settings.PaymentMethodConfiguration, PAYMENT_METHOD_SPLITTER))
			{
				var splitted = match.Value.Split(PAYMENT_METHOD_SEPARATOR);

				// Enum.TryParse is case-sensitive here, so "cash" fails. Because \w+ also matches
				// digits, a numeric name such as "1" parses to the enum member with that value.
				if (!Enum.TryParse(splitted[PAYEMT_METHOD_ENUM_STRING], out Dto.ThermalPaymentMethod method))
				{
					throw new ContractValidationException(
						"Enum value not exist value should be in range [Cash, Card, Mixed, Other, Check, Bon, MoneyTransfer, Custom, Online, Debit]");
				}
				
				// The pattern allows only digits, so a value can never be negative. A number above
				// 32767 fails short.TryParse and throws.
				if (!short.TryParse(splitted[PAYEMT_METHOD_MAPPING_STRING], out var mapping))
				{
					throw new ContractValidationException(
						"Mapping should be an integer but is " + splitted[PAYEMT_METHOD_MAPPING_STRING]);
				}

				// If a method appears twice, the later pair overwrites the earlier one. Values are
				// not range-checked here; PaymentCode checks them when Map is called.
				_mappings[method] = mapping;
			}
		}

		public PaymentCode Map(Dto.ThermalPaymentMethod method)
		{
			if (_mappings.ContainsKey(method))
			{
				Logger.Info($"{nameof(PaymentMethodMapper)}.{nameof(Map)}:: Mapped payment method {method} to printer settings {_mappings[method]}");
				// A configured value outside 0..5 such as "Card:7" loads without error, but
				// Map(Card) then fails in the PaymentCode constructor.
				return new PaymentCode(_mappings[method]);
			}

			Logger.Info($"{nameof(PaymentMethodMapper)}.{nameof(Map)}:: Mapped payment method {method} to printer settings {0}");
			return new PaymentCode(0);
		}
	}
}
