/*
 * Translates the two-letter status codes found in printer answers into the Type enum. Map reads
 * the fixed dictionary at ANSWER_TYPE_MAPPING.
 */
using System.ComponentModel;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire
{
	public static class FiscalWireAnswer
	{
		private static readonly Dictionary<string, Type> ANSWER_TYPE_MAPPING = new()
		{
			["Er"] = Type.Error,
			["Ok"] = Type.Ok,
			["Sd"] = Type.NotCarriedOut,
			["No"] = Type.NotExecuted
		};

		public enum Type
		{
			[Description("Command has not been carried out due to an error in field [parameters] or invalid command sequence during work with FP")]
			Error = 0,
			[Description("Command executed successfully")]
			Ok = 1,
			[Description("Command has not been carried out; possible reasons: paper is out; the printer was turned off during print; there is a problem with the fiscal memory or the printing device; the FP clock is not set")]
			NotCarriedOut = 2,
			[Description("Respective ECR or FP does not execute this command (not considered as an error)")]
			NotExecuted = 3
		}

		public static Type Map(string name)
		{
			// The dictionary indexer throws KeyNotFoundException for any code not listed,
			// including a different casing such as "OK" or "ok".
			return ANSWER_TYPE_MAPPING[name];
		}
	}
}
