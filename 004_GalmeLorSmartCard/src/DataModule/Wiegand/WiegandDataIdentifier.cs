/*
 * Labels Wiegand data fields; UNKNOWN is zero, the enum's default value.
 */
namespace GalmeLor.SmartCard.DataModule.Wiegand
{
    public enum WiegandDataIdentifier
    {
        UNKNOWN = 0,
        WEIGAND_RAW = 1,
        CARD_NUMBER = 2,
        FACILITY_CODE = 3,
        CIC = 4
    }
}
