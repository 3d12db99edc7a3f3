/*
 * Tags for the Dynamic Currency Conversion (DCC) data used by the Elavon protocol, numbered in
 * sequence from 0x30000 to 0x3000D. Each tag has a Description of its content and either a Length
 * attribute with one figure or a Range attribute with two. The enum carries the Tag and HexValues
 * attributes.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes;
using System.ComponentModel;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;

[Tag]
[HexValues]
public enum DCCTags
{
    [Description("Current DCC Date MMMDD, YY (e.g. May22,13)")]
    [Length(8)]
    TAG_DCC_CURRENT_DATE = 0x30000,

    [Description("Current DCC Time (HH:MM)")]
    [Length(5)]
    TAG_DCC_CURRENT_TIME = 0x30001,

    [Description(
        "Conversion rate value (Value printed in Quote and Rate receipts. It can be retrieved from the DCC Currency code + Exchange Rate Table)")]
    [Range(1, 8)]
    TAG_DCC_CONVERSION_RATE_VALUE = 0x30002,

    /// <summary>
    /// The status codes 0 to 3 are each a single digit, which is why Length is 1.
    /// </summary>
    [Description(
        "DCC Transaction response code 0 = Merchant not DCC enabled 1 = Rates sent successfully 2 = Enable to connect 3 = Cancelled")]
    [Length(1)]
    TAG_DCC_OPERATION_STATUS = 0x30003,

    [Description("Authorization response text")]
    [Range(1, 16)]
    TAG_DCC_EXCH_RATE_AUTH_RESP = 0x30004,

    [Description("DCC Transaction currency code")]
    [Length(3)]
    TAG_DCC_TXN_CUR_CODE = 0x30005,

    [Description("DCC Transaction currency name")]
    [Range(1, 42)]
    TAG_DCC_TXN_CUR_NAME = 0x30006,

    [Description("Date and time until which the foreign exchange rates are valid")]
    [Length(12)]
    TAG_DCC_EXCH_RATE_TIMESTAMP = 0x30007,


    [Description("Foreign exchange mark-up percentage")]
    [Range(1, 3)]
    TAG_DCC_MARKUP_PERCENTAGE = 0x30008,

    /// <summary>
    /// This is the only Range here whose first figure is 0, so a count of zero currencies is
    /// allowed.
    /// </summary>
    [Description("The total number of available currencies")]
    [Range(0, 2890)]
    TAG_DCC_AVAILABLE_CUR_NUM = 0x30009,

    [Description("ISO currency code")]
    [Length(3)]
    TAG_DCC_EXCH_RATE_CUR_CODE = 0x3000A,

    /// <summary>
    /// The exponent is a single digit, so Length is 1.
    /// </summary>
    [Description("Number of digits in foreign exchange rate exponent")]
    [Length(1)]
    TAG_DCC_EXCH_RATE_CUR_EXP = 0x3000B,

    [Description("Foreign exchange rate")]
    [Range(1, 8)]
    TAG_DCC_EXCH_RATE_CONV_RATE = 0x3000C,

    /// <summary>
    /// This is the last tag in the sequence, at 0x3000D.
    /// </summary>
    [Description("Dcc Cardholder Amount")]
    [Range(1, 12)]
    TAG_DCC_CONTEXT_AMOUNT = 0x3000D
}
