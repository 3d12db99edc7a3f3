// Stand-in for the access server's GateService: reads the SOAP 1.1 request envelopes the WCF client
// (BasicHttpBinding, contract namespace http://tempuri.org/) sends and writes the reply envelopes,
// faults included, that its DataContractSerializer formatter reads back.
using System.Xml.Linq;

namespace GateService;

public static class Soap
{
    public static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";
    public static readonly XNamespace Contract = "http://tempuri.org/";
    public static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
    public static readonly XNamespace Arrays = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
    public const string ActionPrefix = "http://tempuri.org/GateService/";

    /// <summary>The operation's wrapper element of the request body, or null when there is none.</summary>
    public static XElement ReadOperation(XDocument envelope) =>
        envelope.Root?.Element(Env + "Body")?.Elements().FirstOrDefault();

    /// <summary>The operation name from the SOAPAction header, else from the body element.</summary>
    public static string OperationName(string soapAction, XElement operation)
    {
        var action = soapAction?.Trim('"') ?? "";
        if (action.StartsWith(ActionPrefix, StringComparison.Ordinal))
            return action[ActionPrefix.Length..];
        return operation?.Name.LocalName;
    }

    /// <summary>A parameter's text; null for a missing or xsi:nil element.</summary>
    public static string Text(XElement operation, string name)
    {
        var e = operation.Element(Contract + name);
        if (e == null || (bool?)e.Attribute(Xsi + "nil") == true)
            return null;
        return e.Value;
    }

    public static long Long(XElement operation, string name) =>
        long.Parse(Text(operation, name) ?? throw new SoapFault($"Parameter '{name}' is missing."));

    public static int Int(XElement operation, string name) =>
        int.Parse(Text(operation, name) ?? throw new SoapFault($"Parameter '{name}' is missing."));

    public static byte[] Bytes(XElement operation, string name)
    {
        var text = Text(operation, name);
        return text == null ? null : Convert.FromBase64String(text);
    }

    /// <summary>The reply envelope: &lt;{op}Response&gt; holding &lt;{op}Result&gt; when there is a result.</summary>
    public static string Reply(string operation, XElement result)
    {
        var response = new XElement(Contract + operation + "Response");
        if (result != null)
            response.Add(result);
        return Envelope(response);
    }

    public static XElement Result(string operation, object value) =>
        new(Contract + operation + "Result", value switch
        {
            bool b => b ? "true" : "false",
            _ => value
        });

    public static XElement NilResult(string operation) =>
        new(Contract + operation + "Result", new XAttribute(XNamespace.Xmlns + "i", Xsi), new XAttribute(Xsi + "nil", true));

    public static string Fault(string code, string message) =>
        Envelope(new XElement(Env + "Fault",
            new XElement("faultcode", "s:" + code),
            new XElement("faultstring", new XAttribute(XNamespace.Xml + "lang", "en-US"), message)));

    private static string Envelope(XElement content) =>
        new XElement(Env + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Env),
            new XElement(Env + "Body", content)).ToString(SaveOptions.DisableFormatting);
}

/// <summary>A client error the stand-in answers as a SOAP fault (FaultException on the station).</summary>
public class SoapFault(string message) : Exception(message);
