/*
 * Groups an integer result, a string value and a NextPointer position.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto
{
    public class Value
    {
        public int ReturnedValue { get; set; }
        public int NextPointer { get; set; }
        public string StringValue { get; set; }
    }
}
