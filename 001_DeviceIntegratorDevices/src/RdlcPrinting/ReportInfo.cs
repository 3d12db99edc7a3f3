using System.Linq.Expressions;
using System.Reflection;

namespace DeviceIntegrator.Devices.RdlcPrinting;

/// <summary>
/// A report to print: the path of its RDLC template and the data bound to its data sets, by data
/// set name.
/// </summary>
public class ReportInfo
{
    public string Path { get; set; }

    public Dictionary<string, ReportBinding> DataSources { get; } = new Dictionary<string, ReportBinding>();

    /// <summary>
    /// Binds the object to the data set its class names through [ReportDataSource], else to the
    /// data set named after its class.
    /// </summary>
    public void AddDataSource(object data)
    {
        var name = data.GetType().GetCustomAttribute<ReportDataSourceAttribute>()?.Name ?? data.GetType().Name;
        DataSources[name] = new ReportBinding(data, name);
    }

    /// <summary>
    /// Binds one member of the object to the data set named after that member, for example
    /// x => x.Items to "Items".
    /// </summary>
    public void AddDataSource<T>(T source, Expression<Func<T, object>> member)
    {
        var body = member.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : member.Body;
        var name = ((MemberExpression)body).Member.Name;
        DataSources[name] = new ReportBinding(member.Compile()(source), name);
    }
}
