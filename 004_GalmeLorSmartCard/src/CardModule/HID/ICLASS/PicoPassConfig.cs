/*
 * Holds an 8-byte configuration block and reads fields from it at fixed byte offsets; any other
 * input leaves an empty array, which every getter reports as -1.
 */
using GalmeLor.SmartCard.Util;

namespace GalmeLor.SmartCard.CardModule.HID.ICLASS
{
	public class PicoPassConfig
	{
		const byte CONFIG_BLOCK_TRANSPORT_APPLICATION_LIMIT = 0;
		const byte CONFIG_BLOCK_TRANSPORT_OTP_FLAGS = 1;
		const byte CONFIG_BLOCK_TRANSPORT_OTP_FLAGS_LOW = 2;
		const byte CONFIG_BLOCK_TRANSPORT_BLOCK_WRITE_LOCK = 3;
		const byte CONFIG_BLOCK_TRANSPORT_AA2 = 4;
		const byte CONFIG_BLOCK_TRANSPORT_MEMORY_CONFIG = 5;
		const byte CONFIG_BLOCK_TRANSPORT_MEMORY_ACCESS_CONTROL = 6;

		const byte CONFIG_BLOCK_MAX_PERSONALIZATION_PAGES = 7;
		byte[] cfg = new byte[] { };

		public PicoPassConfig(byte[] rawCFgData)
		{
			if (rawCFgData == null) {
				cfg = new byte[] { };
				return;
			}
			// Length must be exactly eight, because the getters only test for an empty array, so a
			// shorter block would make their fixed-offset reads throw.
			if (rawCFgData.Length != 8) {
				cfg = new byte[] { };
				return;
			}
			// The caller's array is kept, not copied, so later changes to it show through here.
			cfg = rawCFgData;
		}

		public int GetApplicationLimit()
		{
			if (cfg == null || cfg.Length == 0) {
				return -1;
			}
			return cfg[CONFIG_BLOCK_TRANSPORT_APPLICATION_LIMIT];
		}

		public int GetOtpFlags()
		{
			if (cfg == null || cfg.Length == 0) {
				return -1;
			}
			// Byte 1 is the high byte and byte 2 the low byte: 0x12 and 0x34 give 0x1234, or 4660.
			return (cfg[CONFIG_BLOCK_TRANSPORT_OTP_FLAGS] << 8) | cfg[CONFIG_BLOCK_TRANSPORT_OTP_FLAGS_LOW];
		}

		public int GetBlockWriteLock()
		{
			if (cfg == null || cfg.Length == 0) {
				return -1;
			}
			return cfg[CONFIG_BLOCK_TRANSPORT_BLOCK_WRITE_LOCK];
		}

		public int GetMemoryConfig()
		{
			if (cfg == null || cfg.Length == 0) {
				return -1;
			}
			return cfg[CONFIG_BLOCK_TRANSPORT_MEMORY_CONFIG];
		}

		public override string ToString()
		{
			return $@"RAW[{CardHex.FromByteArray(cfg)}]";
		}
	}
}
