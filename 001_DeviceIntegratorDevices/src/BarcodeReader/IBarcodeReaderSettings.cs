/*
 * Declares barcode-reader settings in two interfaces that share the BarcodeComReader device kind:
 * the selected reader under "BarcodeReader.", and COM port values under "BarcodeReader.Com.".
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.BarcodeReader
{
	[Settings("BarcodeReader.", ConfigurationSource.ConfigurationProvider, DeviceKind.BarcodeComReader)]
	public interface IBarcodeReaderSettings
	{
		[RenameDeviceKey("IBarcodeReader")]
		[DeviceKey(defaultValue: "", ConfigValueType.Text, IsManualSetting = false)]
		string BarcodeReaderSelected { get; }
	}

	[Settings("BarcodeReader.Com.", ConfigurationSource.ConfigurationProvider, DeviceKind.BarcodeComReader)]
	public interface IComBarcodeReaderSettings
	{
		/// <summary>
		/// Each COM value is a manual setting whose renamed key matches its DisplayName, apart from
		/// letter case for this first one; defaults are "false", "0" and "9600".
		/// </summary>
		[RenameDeviceKey("Barcode use fixed port")]
		[DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Barcode Use Fixed Port")]
		bool BarcodeUseFixedPort { get; }

		[RenameDeviceKey("Barcode COM Port Number")]
		[DeviceKey("0", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Barcode COM Port Number")]
		int BarcodeCOMPortNumber { get; }

		[RenameDeviceKey("Barcode COM baud Rate")]
		[DeviceKey("9600", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Barcode COM baud Rate")]
		int BarcodeCOMBaudRate { get; }
	}
}
