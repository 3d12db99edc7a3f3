/*
 * Deserializes Adyen response JSON into the concrete message type it contains. ReadJson loads the
 * object, turns it back into text and picks a target type by searching that text for marker names
 * in a fixed order. It then deserializes into that type with a contract resolver that drops the
 * converter for concrete AdyenMessage subclasses, so the call does not come back into this
 * converter. Writing is turned off, so messages are serialized the default way.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.GetTotals;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Login;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Logout;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Payment;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Refund.Referenced;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Converter;

public class AdyenMessageConverter : JsonConverter
{
    /// <summary>
    /// Shared by all reads; its resolver is what keeps the concrete deserialization from calling
    /// ReadJson again.
    /// </summary>
    private static readonly JsonSerializerSettings SpecifiedSubclassConversion = new JsonSerializerSettings() { ContractResolver = new BaseSpecifiedConcreteClassConverter() };

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        /* load object */
        var jObject = JObject.Load(reader).ToString();

        /* deserialize all handled response types */
        if (jObject.Contains(nameof(PaymentResponse)))
        {  
            // Checked first, so a body containing the PaymentResponse name becomes a
            // PaymentResponseMessage even if it also contains a later marker.
            return JsonConvert.DeserializeObject<PaymentResponseMessage>(jObject, SpecifiedSubclassConversion);
        }
        if (jObject.Contains("ReversalResponse"))
        {
            // A reversal reply is read as a referenced refund response.
            return JsonConvert.DeserializeObject<ReferencedRefundResponseMessage>(jObject, SpecifiedSubclassConversion);
        }
        if(jObject.Contains(nameof(LoginResponse)))
        {
            return JsonConvert.DeserializeObject<LoginResponseMessage>(jObject, SpecifiedSubclassConversion);
        }
        if (jObject.Contains(nameof(LogoutResponse)))
        {
            return JsonConvert.DeserializeObject<LogoutResponseMessage>(jObject, SpecifiedSubclassConversion);
        }
        if (jObject.Contains(nameof(GetTotalsResponse)))
        {
            return JsonConvert.DeserializeObject<GetTotalsResponseMessage>(jObject, SpecifiedSubclassConversion);
        }
        if (jObject.Contains("EventNotification"))
        {
            return JsonConvert.DeserializeObject<EventNotificationResponseMessage>(jObject, SpecifiedSubclassConversion);
        }

        // JSON that has none of the markers throws rather than returning null.
        throw new NotImplementedException($"{nameof(AdyenMessageConverter)} has not implementation for this type of response.");
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(AdyenMessage);
    }

    /// <summary>
    /// With CanWrite false, Json.NET uses its default writer for messages, so WriteJson is not
    /// reached.
    /// </summary>
    public override bool CanWrite => false;

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Returns no converter for non-abstract AdyenMessage subclasses, so the converter attribute they
/// inherit from the base is ignored when a concrete type is read. Other types keep the default
/// lookup.
/// </summary>
public class BaseSpecifiedConcreteClassConverter : DefaultContractResolver
{
    protected override JsonConverter ResolveContractConverter(Type objectType)
    {
        if (typeof(AdyenMessage).IsAssignableFrom(objectType) && !objectType.IsAbstract)
            return null;
        return base.ResolveContractConverter(objectType);
    }
}
