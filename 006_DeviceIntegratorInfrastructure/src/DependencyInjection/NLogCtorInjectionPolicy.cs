/*
 * A StructureMap policy that supplies an NLog logger to any constructor taking an ILogger
 * parameter. The logger is named after the plugin type and cached per type.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using NLog;
using StructureMap;
using StructureMap.Pipeline;

namespace DeviceIntegrator.Infrastructure.DependencyInjection
{
    public class NLogCtorInjectionPolicy : ConfiguredInstancePolicy
    {
        private static readonly ConcurrentDictionary<Type, ILogger> LoggersCache = new ConcurrentDictionary<Type, ILogger>();

        protected override void apply(Type pluginType, IConfiguredInstance instance)
        {
            var constructionInfo = instance.Constructor;
            // Only the first ILogger parameter is filled. Instances without a resolvable
            // constructor, or without such a parameter, are left untouched.
            var parameterInfo = constructionInfo?.GetParameters()
                .FirstOrDefault(x => x.ParameterType == typeof(ILogger));

            if (parameterInfo == null)
            {
                return;
            }

            // The cache key is the requested plugin type, not the concrete class. A class
            // registered under IA and IB therefore receives a logger named after whichever
            // interface it was resolved through.
            var logger = LoggersCache.GetOrAdd(pluginType, type => LogManager.GetLogger(type.ToString(), typeof(ILogger)));

            instance.Dependencies.AddForConstructorParameter(parameterInfo, logger);
        }
    }
}
