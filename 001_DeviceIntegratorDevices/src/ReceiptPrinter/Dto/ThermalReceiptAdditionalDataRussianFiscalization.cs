/*
 * Receipt-level Russian fiscalization tags as key-value pairs; the constructor starts the list
 * empty, so it is non-null unless a caller replaces it.
 */
using System.Collections.Generic;
using DeviceIntegrator.Infrastructure;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ThermalReceiptAdditionalDataRussianFiscalization
    {
        public ThermalReceiptAdditionalDataRussianFiscalization()
        {
            this.AdditionalTags = new List<KeyValueStruct>();
        }
        
        public List<KeyValueStruct> AdditionalTags { get; set; }
    }
}
