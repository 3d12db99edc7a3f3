/*
 * Lets code written against the CommonServiceLocator API resolve services from a StructureMap
 * container by passing each lookup straight to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using StructureMap;

namespace DeviceIntegrator
{
    public class StructureMapServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly IContainer _container;

        public StructureMapServiceLocatorAdapter(IContainer container)
        {
            _container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            // A null or empty key asks for the default instance; any other key selects the
            // instance registered under that name.
            if (!String.IsNullOrEmpty(key))
            {
                return _container.GetInstance(serviceType, key);
            }
            return _container.GetInstance(serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _container.GetAllInstances(serviceType).Cast<object>();
        }
    }
}
