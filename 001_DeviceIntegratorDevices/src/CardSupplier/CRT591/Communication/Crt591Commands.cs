/*
 * Command and parameter bytes for CRT-591 exchanges. Several share a value (0x30, 0x31, 0x32), so
 * a constant's meaning depends on whether it is passed as the command or the parameter.
 */
namespace DeviceIntegrator.Devices.CardSupplier.CRT591.Communication
{
    internal class Crt591Commands
    {
        public const byte MoveCard = 0x32;//'2'

        public const byte FrontHoldingPosition = 0x31;//'1'
        public const byte RfPosition = 0x32;//'2'
        public const byte ErrorBin = 0x39;//'9'
        public const byte RfCardControl = 0x60;//'`'

        public const byte CardStartup = 0x30;//'0'
        public const byte CardDownPower = 0x31;//'1'

        public const byte Initialize = 0x30;//'0'
        public const byte MoveToBin = 0x31;//'1'
        /// <summary>
        /// Sent as the command code in GetSensorStatus, with SensorStatus as its parameter.
        /// </summary>
        public const byte Status = 0x31;//'1'
        public const byte SensorStatus = 0x31;//'1'
    }
}
