/*
 * Builds the fiscal identifiers for serialization from a key/value dictionary. The constructor
 * reads each known key once and uses an empty string for any absent key. The receipt number then
 * gets a slash and the current year appended. The dictionary must not be null, since every lookup
 * goes through it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto
{
    [DataContract]
    public class AdditionalData
    {
        private readonly Dictionary<string, string> _values;

        public AdditionalData(Dictionary<string, string> values)
        {
            _values = values;

            JIR = GetValue("JIR");
            ZKI = GetValue("ZKI");
            IO = GetValue("ReceiptNumber");
            ControlCode = GetValue("ControlCode");

            // For example, ReceiptNumber "15" becomes "15/" followed by the current year. A
            // missing or blank number stays without a suffix.
            if (!string.IsNullOrWhiteSpace(IO))
            {
                IO = IO + string.Format("/{0}", DateTime.Now.Year);
            }
        }

        [DataMember]
        public string JIR { get; set; }
        [DataMember]
        public string ZKI { get; set; }
        [DataMember]
        public string IO { get; set; }
        [DataMember]
        public string ControlCode { get; set; }

        private string GetValue(string key)
        {
            if (_values.TryGetValue(key, out var value))
            {
                return value;
            }

            return string.Empty;
        }
    }
}
