/*
 * Lists Wiegand data formats; values run implicitly from zero, making UNKNOWN the default.
 */
namespace GalmeLor.SmartCard.DataModule.Wiegand
{
    public enum WiegandDataFormat
    {
        UNKNOWN,
        HID_H10301,
        HID_H10302,
        HID_H10304,
        HID_H10320,
        HID_CORP1000,
        INDALA_FLEXPASS26,
        HID_CORP1000_35,
        HID_CORP1000_48,
        HID_H10307
    }
}
