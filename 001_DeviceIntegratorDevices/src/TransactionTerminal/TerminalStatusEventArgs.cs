/*
 * Event data for terminal status changes. It carries two short codes, up to two text lines and an
 * optional dictionary of extra values.
 */
using System;
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public class TerminalStatusEventArgs : EventArgs
    {
        public TerminalStatusEventArgs()
        {
        }

        public TerminalStatusEventArgs(short stateOut, short diagRequestOut)
        {
            StateOut = stateOut;
            DiagRequestOut = diagRequestOut;
        }

        public short StateOut { get; set; }
        public short DiagRequestOut { get; set; }
        public string AdditionalText { get; set; }
        public string AdditionalText2 { get; set; }

        protected TerminalStatusEventArgs(string providerName, string paymentKey, string providerPaymentId)
        {
            // Only this protected constructor fills AdditionalData, with exactly three keys:
            // Provider, PaymentKey and ProviderPaymentId. The other constructors leave
            // AdditionalData null.
            AdditionalData = new Dictionary<string, object>
            {
                {"Provider", providerName},
                {"PaymentKey", paymentKey},
                {"ProviderPaymentId", providerPaymentId}
            };
        }

        public IDictionary<string, object> AdditionalData { get; set; }

        /// <summary>
        /// Creates a text-only status. Chaining through (0, 0) sets both codes to zero.
        /// </summary>
        public TerminalStatusEventArgs(string additionalText, string additionalText2 = null)
            : this(0, 0)
        {
            AdditionalText = additionalText;
            AdditionalText2 = additionalText2;
        }
    }
}
