/*
 * Translates the device-neutral receipt type into the CommunicationReceipt value the device API
 * expects; Copy, ProForma and Training map by name.
 */
using CleanCash_1_1;

namespace DeviceIntegrator.Devices.FiscalizationControl
{
    public static class ReceiptTypeExtension
    {
        public static CommunicationReceipt MapToCleanCashApi(this ReceiptType receiptType)
        {
            switch (receiptType)
            {
                case ReceiptType.Copy:
                    return CommunicationReceipt.Copy;

                case ReceiptType.ProForma:
                    return CommunicationReceipt.ProForma;

                case ReceiptType.Training:
                    return CommunicationReceipt.Training;

                // Every other value, including a normal sale, is sent as Normal.
                default:
                    return CommunicationReceipt.Normal;
            }
        }
    }
}
