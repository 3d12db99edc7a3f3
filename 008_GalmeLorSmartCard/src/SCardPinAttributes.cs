/*
 * PIN format flags; Numeric, Unicode and LeftJustified all equal 0, so HasFlag on any of them
 * always returns true.
 */
using System;

namespace GalmeLor.SmartCard
{
    [System.Flags]
    public enum SCardPinAttributes
    {
        Numeric = 0,
        Alphanumeric = 256,
        UpperAlphanumeric = 512,
        Ascii = 2,
        Unicode = 0,
        BCD = 1,
        LeftJustified = 0,
        RightJustified = 4
    }
}
