/*
 * Flags for how a reader handles cards; NothingSpecial means no bit is set.
 */
using System;

namespace GalmeLor.SmartCard
{
    [System.Flags]
    public enum SCardMechanicalCharacteristics
    {
        NothingSpecial = 0,
        Swallows = 1,
        Ejects = 2,
        Captures = 4
    }
}
