namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// A VAT rate of the fiscal printer: the symbol of its slot (A, B, ...) and the rate in percent.
    /// </summary>
    public sealed class VatRate
    {
        public VatRate(string symbol, decimal value)
        {
            Symbol = symbol;
            Value = value;
        }

        public string Symbol { get; }

        public decimal Value { get; }
    }
}
