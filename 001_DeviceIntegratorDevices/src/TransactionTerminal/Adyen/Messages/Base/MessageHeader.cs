/*
 * Header fields for an Adyen message. By default it has a protocol version, a fresh ten-character
 * service id, and Service, Request and Payment as class, type and category. The three-argument
 * constructors add the sale id and a terminal id built from device model and serial number, and
 * the four-argument one also overrides the category.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Enums;
using DeviceIntegrator.Infrastructure.Validation;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;

public class MessageHeader
{
    public string ProtocolVersion { get; set; } = "3.0";

    [JsonProperty(PropertyName = "ServiceID")]
    public string ServiceId { get; set; } = Guid.NewGuid().ToString().Replace("-", string.Empty).Substring(0, 10);
    public string MessageClass { get; set; } = MessageClassEnum.Service.ToString();
    public string MessageType { get; set; } = MessageTypeEnum.Request.ToString();
    public string MessageCategory { get; set; } = MessageCategoryEnum.Payment.ToString();
    public MessageHeader()
    {
    }
    public MessageHeader(string deviceModel, string serialNumber, string saleId)
    {
        SetupBaseProps(deviceModel, serialNumber, saleId);
    }
    public MessageHeader(string deviceModel, string serialNumber, string saleId, MessageCategoryEnum msgCategory)
    {
        SetupBaseProps(deviceModel, serialNumber, saleId);
        MessageCategory = msgCategory.ToString();
    }
    private void SetupBaseProps(string deviceModel, string serialNumber, string saleId)
    {
        ContractValidation.IsNotNull(serialNumber, "Serial number cannot be null");
        ContractValidation.IsNotNull(saleId, "SaleId cannot be null");
       
        SaleId = saleId;
        // For model "X" and serial "123" this gives "X-123"; a null device model counts as empty,
        // giving "-123".
        TerminalId = string.Concat(deviceModel, "-", serialNumber);
    }

    [JsonProperty(PropertyName = "SaleID")]
    public string? SaleId { get; set; }
    [JsonProperty(PropertyName = "POIID")]
    public string? TerminalId { get; set; } 

}
