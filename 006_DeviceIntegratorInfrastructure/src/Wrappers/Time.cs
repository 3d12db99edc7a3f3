using System;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Infrastructure.Wrappers;

[Dependency]
public sealed class Time : ITime
{
    public DateTime Now()
    {
        return DateTime.Now;
    }

    public DateTime NowUtc()
    {
        return DateTime.UtcNow;
    }

    public TimeSpan DiffFromNow(DateTime date) => DiffFrom(Now(), date);

    /// <summary>
    /// Throws through ContractValidation when subtract is later than from, so the result is never
    /// negative.
    /// </summary>
    public TimeSpan DiffFrom(DateTime from, DateTime subtract)
    {
        ContractValidation.Validate(() => from >= subtract, "From date should be later or equal than the value to subtract.");
        return from.Subtract(subtract);
    }
}
