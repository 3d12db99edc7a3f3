/*
 * Message kinds whose Description attributes hold the text forms REQ, CMD and RESP.
 */
using System.ComponentModel;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum TLDType
    {
        [Description("REQ")]
        Request = 0,
        [Description("CMD")]
        Command = 1,
        [Description("RESP")]
        Response = 2,
    }
}
