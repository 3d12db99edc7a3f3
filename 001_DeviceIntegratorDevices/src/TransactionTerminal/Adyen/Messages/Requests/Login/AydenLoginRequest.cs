/*
 * Login request body carrying a UTC timestamp, the operator language "en" and the sale software
 * description.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Login
{
    public class AydenLoginRequest : IAdyenRequest
    {
        public AydenLoginRequest(DateTime utcNow)
        {
            // "Z" is appended without any conversion, so the caller must pass a UTC value.
            DateTime = utcNow.ToString("s") + "Z";
            SaleSoftware = new SaleSoftware();
        }

        public string DateTime { get; }
        public string OperatorLanguage { get; } = "en";
        public SaleSoftware SaleSoftware { get; }
    }
}
