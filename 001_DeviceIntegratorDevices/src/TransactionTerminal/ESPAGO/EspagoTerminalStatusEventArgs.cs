/*
 * Event data for an Espago payment, giving the base the fixed source name "Espago", the payment
 * key and the Espago payment GUID.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
  public class EspagoTerminalStatusEventArgs : TerminalStatusEventArgs
  {
    public EspagoTerminalStatusEventArgs(string paymentKey, string espagoPaymentGuid) : base("Espago", paymentKey, espagoPaymentGuid)
    {
    }
  }
}
