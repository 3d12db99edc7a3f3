/*
 * Small DateTime helpers: one rebuilds a date down to whole seconds with Unspecified kind,
 * dropping fractions without shifting the clock time. The other converts a nullable value to local
 * time and passes null through.
 */
namespace DeviceIntegrator.Infrastructure.Extension;

public static class DateTimeExtensions
{
    public static DateTime ToUnspecified(this DateTime date)
    {
        return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second,
            DateTimeKind.Unspecified);
    }

    public static DateTime? ToLocalTimeNullable(this DateTime? dateTime)
    {
        return dateTime?.ToLocalTime();
    }
}
