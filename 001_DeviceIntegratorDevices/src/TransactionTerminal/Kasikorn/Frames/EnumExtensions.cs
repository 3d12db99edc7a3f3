namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames;

using System;
using System.Linq;
using System.Reflection;

/// <summary>
/// This is an Enum extension.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// Gets the description value.
    /// </summary>
    /// <param name="enum">Enum.</param>
    /// <returns>Description value if found; otherwise, enum value.</returns>
    public static string GetDescription(this Enum @enum)
    {
        // Throws for a value that is not a named member, such as a combination of flags, because
        // First finds no member.
        var descriptionAttribute = @enum.GetType().GetMember(@enum.ToString()).First().GetCustomAttribute<DescriptionAttribute>();
        if (descriptionAttribute is not null)
        {
            return descriptionAttribute.Description;
        }

        return @enum.ToString();
    }
}
