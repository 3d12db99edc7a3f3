/*
 * Lists CHD payment types: cash, card and eight numbered tenders.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd
{
    public enum ChdPaymentType
    {
        CASH,
        CARD,
        TENDER1,
        TENDER2,
        TENDER3,
        TENDER4,
        TENDER5,
        TENDER6,
        TENDER7,
        TENDER8
    }
}
