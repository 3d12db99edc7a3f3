namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums
{
    /// <summary>
    /// Diagnostic request sent with a status event in DiagRequestOut; MCX status events carry none.
    /// </summary>
    public enum TransactionDiagRequest : short
    {
        None = 0
    }
}
