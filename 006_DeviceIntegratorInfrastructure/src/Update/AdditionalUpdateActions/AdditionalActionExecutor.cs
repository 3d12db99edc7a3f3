/*
 * Finds classes marked with UpdateActionAttribute in the given assemblies and applies or reverts
 * them against a persistent update store. Update runs Up in ascending Id order for each action
 * whose Id is not yet recorded, then records it. Downgrade runs Down in descending Id order for
 * each recorded action, then drops its record. Each call builds a fresh store from configuration.
 * An exception from any action ends the run and leaves later actions untouched.
 */
using System;
using System.Linq;
using System.Reflection;
using DeviceIntegrator.Infrastructure.Extension;
using Microsoft.Extensions.Configuration;
using NLog;
using StructureMap.TypeRules;

namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions
{
    public static class AdditionalActionExecutor
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public static void Update(IConfiguration configuration, params Assembly[] assemblies)
        {
            // Sorting by Id makes the attribute Id the execution order: for Ids 3, 1 and 2 the
            // actions run as 1, 2, 3, whatever the assembly or type order.
            var types = assemblies
                    .SelectMany(x => x.SafeGetTypes())
                    .Where(x => x.HasAttribute<UpdateActionAttribute>())
                    .OrderBy(x => x.GetCustomAttribute<UpdateActionAttribute>().Id)
                    .ToArray();

            var updateStore = UpdateStoreFactory.Create(configuration);
            foreach(var type in types)
            {
                var attribute = type.GetCustomAttribute<UpdateActionAttribute>();
                // Exist sees entries saved earlier in this same loop, so when two types share an
                // Id only the first in sorted order runs and the second is skipped.
                if(!updateStore.Exist(attribute.Id))
                {
                    // CreateInstance needs a public parameterless constructor; a marked type that
                    // does not implement IUpdateable is skipped and never recorded.
                    if(Activator.CreateInstance(type) is IUpdateable action)
                    {
                        Logger.Info("Start updating {0}", type.Name);
                        action.Up();
                        Logger.Info("End updating {0}", type.Name);
                        // The record is written only after Up returns, so an action that throws
                        // stays unrecorded and is tried again on the next Update.
                        updateStore.Save(attribute.Id, type.Name);
                    }
                }
            }
        }

        public static void Downgrade(IConfiguration configuration, params Assembly[] assemblies)
        {
            var types = assemblies
                .SelectMany(x => x.SafeGetTypes())
                .Where(x => x.HasAttribute<UpdateActionAttribute>())
                .OrderByDescending(x => x.GetCustomAttribute<UpdateActionAttribute>().Id)
                .ToArray();

            var updateStore = UpdateStoreFactory.Create(configuration);
            foreach (var type in types)
            {
                var attribute = type.GetCustomAttribute<UpdateActionAttribute>();
                if (updateStore.Exist(attribute.Id))
                {
                    if (Activator.CreateInstance(type) is IDowngradeable action)
                    {
                        Logger.Info("Start downgrade {0}", type.Name);
                        action.Down();
                        Logger.Info("End downgrade {0}", type.Name);
                        updateStore.Remove(attribute.Id);
                    }
                }
            }
        }
    }
}
