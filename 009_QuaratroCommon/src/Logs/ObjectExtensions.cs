/*
 * Turns objects into indented JSON text for log messages, logging and swallowing any serialization
 * failure so callers get an empty string instead of an exception. DumpInterface limits the output
 * to the properties declared by its type argument, using a custom contract resolver.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NLog;

namespace Quaratro.Common.Logs
{
    public static class ObjectExtensions
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            Formatting = Formatting.Indented,
            MaxDepth = 5,
        };

        public static string Dump(this object obj)
        {
            try
            {
                // Null input returns null, while a failed serialization returns an empty string,
                // so callers can tell the two cases apart.
                return obj != null
                    ? JsonConvert.SerializeObject(obj, JsonSerializerSettings)
                    : null;
            }
            catch (JsonReaderException exception)
            {
                Logger.Error(exception, "Failed to serialize object of type {0}", obj?.GetType().FullName);
                return string.Empty;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Failed to serialize object of type {0}", obj?.GetType().FullName);
                return string.Empty;
            }
        }

        private class InterfaceContractResolver<TInterface> : DefaultContractResolver where TInterface : class
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                // Any type assignable to TInterface is described by TInterface's properties, e.g.
                // a class with Id and Secret that implements an interface declaring only Id
                // serializes as just Id; this also applies to nested values of such types.
                return base.CreateProperties(typeof(TInterface).IsAssignableFrom(type) ? typeof(TInterface) : type, memberSerialization);
            }
        }

        /// <summary>
        /// TInterface is inferred from the static type at the call site, so calling this on a
        /// variable typed as the interface gives interface-only output.
        /// </summary>
        public static string DumpInterface<TInterface>(this TInterface obj) where TInterface : class
        {
            try
            {
                var settings = new JsonSerializerSettings()
                {
                    ContractResolver = new InterfaceContractResolver<TInterface>(),
                    Formatting = Formatting.Indented,
                    MaxDepth = 5,
                };
                return JsonConvert.SerializeObject(obj, settings);
            }
            catch (JsonReaderException exception)
            {
                Logger.Error(exception, "Failed to serialize interface of type {0}", obj?.GetType().FullName);
                return string.Empty;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Failed to serialize interface of type {0}", obj?.GetType().FullName);
                return string.Empty;
            }
        }
    }
}
