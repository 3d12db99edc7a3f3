namespace DeviceIntegrator.Devices.RdlcPrinting;

/// <summary>
/// Names the report data set an object of the marked class is bound to when it is added to a
/// report without a name.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class ReportDataSourceAttribute : Attribute
{
    public string Name { get; set; }
}
