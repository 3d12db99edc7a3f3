/*
 * Holds the two reject patterns played when a scan fails, one for the beeper and one for the red
 * light.
 */
using DeviceIntegrator.Devices.CardReader.Common;
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner
{
    public static class SignalDefinition
    {
        /// <summary>
        /// Three pulses separated by two 300 pauses, with the last pulse longer at 500, for a total
        /// Time of 1700. Callers pass a copy made by ToArray.
        /// </summary>
        public static List<SignalParameter> RejectSignalBeep = new[]
        {
             new SignalParameter() { SignalType = SignalType.Beep, Time = 300 },
             new SignalParameter() { SignalType = SignalType.Pause, Time = 300 },
             new SignalParameter() { SignalType = SignalType.Beep, Time = 300 },
             new SignalParameter() { SignalType = SignalType.Pause, Time = 300 },
             new SignalParameter() { SignalType = SignalType.Beep, Time = 500 },
        }.ToList();

        /// <summary>
        /// The same rhythm as the beep pattern with the red light instead of the beeper, so both
        /// patterns have the same length.
        /// </summary>
        public static List<SignalParameter> RejectSignalLight = new[]
        {
             new SignalParameter() { SignalType = SignalType.RedLight, Time = 300 },
             new SignalParameter() { SignalType = SignalType.Pause, Time = 300 },
             new SignalParameter() { SignalType = SignalType.RedLight, Time = 300 },
             new SignalParameter() { SignalType = SignalType.Pause, Time = 300 },
             new SignalParameter() { SignalType = SignalType.RedLight, Time = 500 },
        }.ToList();
    }
}
