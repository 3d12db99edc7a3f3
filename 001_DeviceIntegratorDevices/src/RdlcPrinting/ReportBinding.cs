namespace DeviceIntegrator.Devices.RdlcPrinting;

/// <summary>
/// The data bound to one data set of a report.
/// </summary>
public class ReportBinding
{
    public ReportBinding(object data, string name = null)
    {
        Data = data;
        Name = name;
    }

    public object Data { get; }

    public string Name { get; }
}
