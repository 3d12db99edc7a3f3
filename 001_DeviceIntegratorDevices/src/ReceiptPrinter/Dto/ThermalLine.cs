/*
 * A single report or receipt line: optional id, name, quantity, unit price and amount.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ThermalLine
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; }
    }
}
