/*
 * Lists the TMS tags of the Elavon new protocol as enum members, each with a hex tag number, a
 * Description and a Length. The numbers share the 0x0100 upper bytes and count up in the low byte,
 * so TAG_TMS_COMMISSION at 0x01000A is 65546 in decimal. ITagsByteFactory takes its tags as
 * System.Enum, so members of this enum can be passed to its methods directly.
 */
using System.ComponentModel;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums
{
    /// <summary>
    /// Tag and HexValues apply to the whole type. Keep each member's value unique, since two
    /// members sharing one value would make Enum name lookups return only one of them.
    /// </summary>
    [Tag]
    [HexValues]
    public enum TMSTags
    {
        /// <summary>
        /// The sequence starts at 0x010000. The ceiling and cash ceiling limits are both declared
        /// 12 long, the widest size used for amount-style values here.
        /// </summary>
        [Description("Maximum amount authorized for a specific card")]
        [Length(12)]
        TAG_TMS_CEILING_LIMIT = 0x010000,

        [Description("Maximum cash amount  authorized for a specific card")]
        [Length(12)]
        TAG_TMS_CASH_CEILING_LIMIT = 0x010001,

        /// <summary>
        /// Identifier tags such as the merchant id, terminal id and acquirer name are declared 16
        /// long, while the merchant name and address lines take 24.
        /// </summary>
        [Description("Identifier of acquirer merchant")]
        [Length(16)]
        TAG_TMS_ACQUIRER_MERCHANT_ID = 0x010002,

        [Description("Merchant Name")]
        [Length(24)]
        TAG_TMS_MERCHANT_NAME = 0x010003,

        /// <summary>
        /// The four address lines, 0x010004 to 0x010007, each allow 24, so by the declared lengths
        /// a full merchant address spans up to 4 x 24 = 96.
        /// </summary>
        [Description(" Address 1 of merchant.")]
        [Length(24)]
        TAG_TMS_MERCHANT_ADDRESS1 = 0x010004,

        [Description("Address 2 of merchant.")]
        [Length(24)]
        TAG_TMS_MERCHANT_ADDRESS2 = 0x010005,

        [Description("Address 3 of merchant.")]
        [Length(24)]
        TAG_TMS_MERCHANT_ADDRESS3 = 0x010006,

        [Description("Address 4 of merchant.")]
        [Length(24)]
        TAG_TMS_MERCHANT_ADDRESS4 = 0x010007,

        [Description("Terminal identifier (TID)")]
        [Length(16)]
        TAG_TMS_TERMINAL_ID = 0x010008,

        [Description("Acquirer Name")]
        [Length(16)]
        TAG_TMS_ACQUIRER_NAME = 0x010009,

        /// <summary>
        /// Commission is 4 long. 0x01000A is the first value past 9, so the low hex digit runs A to
        /// F before 0x010010.
        /// </summary>
        [Description("Commission")]
        [Length(4)]
        TAG_TMS_COMMISSION = 0x01000A,

        /// <summary>
        /// Country and currency codes are declared 3 long and the currency exponent 1; the gift
        /// card pair further down uses the same 3 and 1.
        /// </summary>
        [Description("Terminal country code ")]
        [Length(3)]
        TAG_TMS_TERMINAL_COUNTRY_CODE = 0x01000B,

        [Description("Terminal currency code")]
        [Length(3)]
        TAG_TMS_TERMINAL_CURRENCY_CODE = 0x01000C,

        [Description("Terminal currency exponent")]
        [Length(1)]
        TAG_TMS_TERMINAL_CURRENCY_EXPONENT = 0x01000D,

        [Description("Referral Phone Number")]
        [Length(16)]
        TAG_TMS_REFERRAL_PHONE_NUMBER = 0x01000E,

        /// <summary>
        /// The two provider texts are the only members declared 255 long.
        /// </summary>
        [Description("Reference rate provider")]
        [Length(255)]
        TAG_TMS_REFERENCE_RATE_PROVIDER = 0x01000F,

        [Description("Currency conversion provider")]
        [Length(255)]
        TAG_TMS_CURRENCY_CONVERSION_PROVIDER = 0x010010,

        /// <summary>
        /// From here on, most receipt text fields are declared 400 long.
        /// </summary>
        [Description("Tax free worldwide name")]
        [Length(400)]
        TAG_TMS_TF_WW_NAME = 0x010011,

        [Description("Tax free worldwide address")]
        [Length(400)]
        TAG_TMS_TF_WW_ADDR = 0x010012,

        [Description("Tax free worldwide web address ")]
        [Length(400)]
        TAG_TMS_TF_WW_WEB_ADDR = 0x010013,

        [Description("Tax free worldwide telephone number  ")]
        [Length(400)]
        TAG_TMS_TF_WW_TEL_NBR = 0x010014,

        [Description("VAT number for the provider “Tax Free Worldwide”")]
        [Length(400)]
        TAG_TMS_VAT_NBR_LABEL = 0x010015,

        /// <summary>
        /// The VAT number is 13 long, unlike the 400-long VAT label just before it.
        /// </summary>
        [Description("VAT number for the merchant site")]
        [Length(13)]
        TAG_TMS_VAT_NUMBER = 0x010016,

        [Description("Customer declaration heading. This does not include Customer Name line which should be added by ECR.")]
        [Length(400)]
        TAG_TMS_CUST_DECL = 0x010017,

        [Description("Customer address. This does not include Post code and Country which should be added by ECR.")]
        [Length(400)]
        TAG_TMS_CUST_ADDRESS = 0x010018,

        [Description("Customer passport")]
        [Length(400)]
        TAG_TMS_CUST_PASSPORT = 0x010019,

        [Description("Issuer government")]
        [Length(400)]
        TAG_TMS_CUST_ISSUER_GOV = 0x01001A,

        [Description("Customer declaration statement1 . This does not include:  Date arrived in EU:  Date leaving EU: Country of final destination: These statements should be added by ECR.")]
        [Length(400)]
        TAG_TMS_CUST_DECL_STT_1 = 0x01001B,

        [Description("cCustomerDeclarationStatement2")]
        [Length(400)]
        TAG_TMS_CUST_DECL_STT_2 = 0x01001C,

        [Description("Retailer declaration heading")]
        [Length(400)]
        TAG_TMS_RETAIL_DECL_HEADING = 0x01001D,

        [Description("Retailer signature")]
        [Length(400)]
        TAG_TMS_RETAIL_SIGNATURE = 0x01001E,

        [Description("Retailer declaration IMPORTANT")]
        [Length(400)]
        TAG_TMS_RETAIL_DECL_IMPORTANT = 0x01001F,

        [Description("Retailer instruction line 1 TFR Specification 3.05")]
        [Length(400)]
        TAG_TMS_RETAIL_INSTR_LINE_1 = 0x010020,

        [Description("Retailer instruction line 2")]
        [Length(400)]
        TAG_TMS_RETAIL_INSTR_LINE_2 = 0x010021,

        [Description("Export heading")]
        [Length(400)]
        TAG_TMS_EXPORT_HEADING = 0x010022,

        [Description("Export warning")]
        [Length(400)]
        TAG_TMS_EXPORT_WARNING = 0x010023,

        [Description("Data protection act")]
        [Length(400)]
        TAG_TMS_DATA_PROTECT_ACT = 0x010024,

        /// <summary>
        /// The four data statements, 0x010025 to 0x010028, hold one text split over several fields,
        /// as the description says, giving up to 4 x 400 = 1600 when joined.
        /// </summary>
        [Description("Data statement 1 (Text field stored in 4 fields due to length)")]
        [Length(400)]
        TAG_TMS_DATA_PROTECT_STT1 = 0x010025,

        [Description("Data statement 2 ")]
        [Length(400)]
        TAG_TMS_DATA_PROTECT_STT2 = 0x010026,

        [Description("Data statement 3")]
        [Length(400)]
        TAG_TMS_DATA_PROTECT_STT3 = 0x010027,

        [Description("Data statement 4")]
        [Length(400)]
        TAG_TMS_DATA_PROTECT_STT4 = 0x010028,

        /// <summary>
        /// This country code is 1 long, while TAG_TMS_TERMINAL_COUNTRY_CODE is 3, so the two are
        /// not interchangeable.
        /// </summary>
        [Description("Country code (used in  Tax Free Refund application)")]
        [Length(1)]
        TAG_TMS_TFR_COUNTRY_CODE = 0x010029,

        [Description("Form type, always set to type “T” (this represents a Terminal transaction)")]
        [Length(1)]
        TAG_TMS_FORM_TYPE = 0x01002A,

        /// <summary>
        /// The customer number is 5 long and the POS identifier below it is 2.
        /// </summary>
        [Description("Customer number")]
        [Length(5)]
        TAG_TMS_CUST_NUMBER = 0x01002B,

        [Description(" POS identifier, number assigned to each terminal which the tax free application is installed ")]
        [Length(2)]
        TAG_TMS_POS_ID = 0x01002C,

        [Description(" Gift Card Transaction currency code. Corresponds to ISO4217 currency codes")]
        [Length(3)]
        TAG_TMS_GCA_CUR_CODE = 0x01002D,

        [Description(" Gift Card Transaction currency exponent ")]
        [Length(1)]
        TAG_TMS_GCA_CUR_EXP = 0x01002E,

        /// <summary>
        /// The barcode tags take 24 for the format, 1 for the width and 2 for the height.
        /// </summary>
        [Description("Numerical representation of the code to be printed in Mobile Top Up Receipt")]
        [Length(24)]
        TAG_TMS_BC_FORMAT = 0x01002F,

        [Description("Width of the barcode image")]
        [Length(1)]
        TAG_TMS_BC_WIDTH = 0x010030,

        [Description("Height of the barcode image")]
        [Length(2)]
        TAG_TMS_BC_HEIGHT = 0x010031,

        [Description("Product identifier")]
        [Length(4)]
        TAG_TMS_PRODUCT_ID = 0x010032,

        [Description("Product name")]
        [Length(16)]
        TAG_TMS_PRODUCT_NAME = 0x010033,

        /// <summary>
        /// TAG_TMS_CUSTOM_TEXT, at 3000, is the largest declared length in the enum; the amounts
        /// list before it uses 400.
        /// </summary>
        [Description("Available voucher amounts for issuer")]
        [Length(400)]
        TAG_TMS_AMOUNTS_INFO = 0x010034,

        [Description("Customized voucher description(Text file including control characters)")]
        [Length(3000)]
        TAG_TMS_CUSTOM_TEXT = 0x010035,

        /// <summary>
        /// Switch tags such as this one, gratuity, shift and the three TPA print options are
        /// declared 1 long, matching the 0 or 1 their descriptions give.
        /// </summary>
        [Description(" Variable amount entry 0: Disabled 1: Enabled")]
        [Length(1)]
        TAG_TMS_VAR_AMOUNT_ENTRY = 0x010036,

        [Description("Help Desk Phone Number")]
        [Length(16)]
        TAG_TMS_HELP_DESK_NUMBER = 0x010037,

        [Description("Is Gratuity Enabled 0: Gratuity Not Enabled 1: Gratuity Enabled")]
        [Length(1)]
        TAG_TMS_IS_GRATUITY_ENABLED = 0x010038,

        [Description(" Is Shift processing Enabled 0: Shift Processing Not Enabled 1: Shift Processing Enabled")]
        [Length(1)]
        TAG_TMS_IS_SHIFT_ENABLED = 0x010039,

        [Description("Local country's currency code that can be different from the terminal currency code.")]
        [Length(3)]
        TAG_TMS_LOCAL_CUR_CODE = 0x01003A,

        /// <summary>
        /// The profile number is 8 long, between the local currency code at 3 and the 1-long flags
        /// that follow.
        /// </summary>
        [Description("Profile number")]
        [Length(8)]
        TAG_TMS_PROFILE_ID = 0x01003B,

        [Description("Barcode print option 0 = print is disabled 1 = print is enabled")]
        [Length(1)]
        TAG_TMS_TPA_BC_PRINT_ENABLED = 0x01003C,

        [Description("Merchant copy print option 0 = print is disabled 1 = print is enabled")]
        [Length(1)]
        TAG_TMS_TPA_MERCH_COPY_PRINT_ENABLED = 0x01003D,

        [Description("Suppress audit report indicator 0 = Detailed Transaction Data Record(s) present 1 = Detailed Transaction Data Record(s) not present")]
        [Length(1)]
        TAG_TMS_TPA_SUP_AUDIT_REPORT = 0x01003E,

        /// <summary>
        /// Values jump from 0x01003E to 0x010041 here, so the tags are not contiguous and no member
        /// can be found by adding 1 to a neighbour's value.
        /// </summary>
        [Description("Card Sales Statement1 (The Text \"NON CASH\")")]
        [Length(400)]
        TAG_TMS_CARD_SALES_TT1 = 0x010041,

        [Description("Card Sales Statement2 (The Text \"THIS IS A VAT 407 FORM ISSUED BY\" )")]
        [Length(400)]
        TAG_TMS_CARD_SALES_TT2 = 0x010042,

        [Description("Card Sales Statement3 (The Text \"AND SOLD TO:)")]
        [Length(400)]
        TAG_TMS_CARD_SALES_TT3 = 0x010043,

        [Description("Card Sales Statement4 (The Text \"FOR RETAIL EXPORT SCHEME ONLY\")")]
        [Length(400)]
        TAG_TMS_CARD_SALES_TT4 = 0x010044,

        [Description("Card Sales Statement5(The text “. THIS IS NOT A VAT INVOICE”)")]
        [Length(400)]
        TAG_TMS_CARD_SALES_TT5 = 0x010045,

        /// <summary>
        /// The cash-string text is 400 long, like the card sales statements before it.
        /// </summary>
        [Description(" Section to enter Credit Card number if cash transaction (The Text : “Please provide credit card Number” .................................................... )")]
        [Length(400)]
        TAG_TMS_TF_CASH_STRING = 0x010046,

        /// <summary>
        /// The last member takes 0x010048 with Length 21, one past 0x010047, which no member here
        /// uses.
        /// </summary>
        [Description("Fanfare Info WEB URL 0x00010047 1..70 s TAG_TMS_FAN_ID_POS Fanfare ID")]
        [Length(21)]
        TAG_TMS_FAN_INFO_WEB_URL = 0x010048,
    }
}
