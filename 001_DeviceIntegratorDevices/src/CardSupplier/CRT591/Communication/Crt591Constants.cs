/*
 * Reply and status bytes the CRT-591 code compares against, plus the device address sent with
 * every command.
 */
namespace DeviceIntegrator.Devices.CardSupplier.CRT591.Communication
{
    // ReSharper disable once InconsistentNaming
    internal class Crt591Constants
    {
        public const byte StatusOk = 0x50;//'P'
        public const byte NoCardInFront = 0x30;//'0'

        public const byte MifareCardType = 0x4D;//'M'

        public const byte DefaultAddress = 0;
    }
}
