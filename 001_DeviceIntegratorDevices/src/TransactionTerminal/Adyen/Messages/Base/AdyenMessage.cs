/*
 * Base for every Adyen message, giving each one a MessageHeader built in its constructor. Each
 * constructor matches a MessageHeader constructor: header defaults only, sale and terminal ids
 * added, or the category set as well. The JsonConverter attribute routes reading to
 * AdyenMessageConverter.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Converter;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Enums;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;

[JsonConverter(typeof(AdyenMessageConverter))]
public abstract class AdyenMessage
{
    protected AdyenMessage()
    {
        MessageHeader = new MessageHeader();
    }
    protected AdyenMessage(string deviceModel, string serialNumber, string saleId)
    {
        MessageHeader = new MessageHeader(deviceModel, serialNumber, saleId);
    }
    protected AdyenMessage(string deviceModel, string serialNumber, string saleId, MessageCategoryEnum msgCategory)
    {
        MessageHeader = new MessageHeader(deviceModel, serialNumber, saleId, msgCategory);
    }
    public MessageHeader MessageHeader { get; }
}
