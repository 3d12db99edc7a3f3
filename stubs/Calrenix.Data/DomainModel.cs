// Stand-in for the Calrenix.Data library: the receipt status values EpsonPrinterProvider writes to
// the local receipt log, 1 printed and 2 a canceled print, as the other printers write them.
namespace Calrenix.Data
{
    public static class DomainModel
    {
        public const short ReceiptStatusPrinted = 1;
        public const short ReceiptStatusCanceledPrint = 2;
    }
}
