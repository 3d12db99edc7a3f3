/*
 * Card issuer codes from Worldpay responses.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;

public enum CardIssuerCode
{
    /// <summary>
    /// NotInUse is 0, the default value; from there the values run without gaps to 24, then jump to
    /// 80, 81 and 90.
    /// </summary>
    NotInUse = 0,
    VisaDebit = 1,
    UkElectron = 2,
    VisaPurchasing = 3,
    Visa = 4,
    MasterCard = 5,
    UkMaestro = 6,
    Solo = 7,
    Jcb = 8,
    Maestro = 9,
    VisaAtm = 10,
    Arvalphh = 11,
    Amex = 12,
    DinersClubInternational = 13,
    Laser = 14,
    Duet = 15,
    HnMastercard = 16,
    Hnplcc = 17,
    TescoClubCard = 18,
    Dankort = 19,
    Discover = 20,
    UsDebit = 21,
    DebitMasterCard = 22,
    MasterCardPurchasing = 23,
    BankOfAmerica = 24,
    /// <summary>
    /// YeSpayVirtual, FlexecashLove2 and YeSpayGiftCard are the only members above 24.
    /// </summary>
    YeSpayVirtual = 80,
    FlexecashLove2 = 81,
    YeSpayGiftCard = 90
}
