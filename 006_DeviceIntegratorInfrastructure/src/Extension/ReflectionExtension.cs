/*
 * Reflection helpers: attribute presence checks on types and properties, and a type listing that
 * survives partial load failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DeviceIntegrator.Infrastructure.Extension
{
    public static class ReflectionExtension
    {
        public static bool HasCustomAttribute<T>(this Type type)
            where T : Attribute
        {
            var attribute = type.GetCustomAttribute<T>();
            return attribute != null;
        }
        
        public static bool HasCustomAttribute<T>(this PropertyInfo propertyInfo)
            where T : Attribute
        {
            var attribute = propertyInfo.GetCustomAttribute<T>();
            return attribute != null;
        }

        public static IEnumerable<Type> SafeGetTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // When some types fail to load, Types holds null in their slots; dropping those
                // returns the types that did load instead of throwing.
                return ex.Types.Where(x => x != null);
            }
        }
    }
}
