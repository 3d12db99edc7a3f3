/*
 * Marks a class as an update action. The Id orders execution and keys the action's update store
 * record, and subclasses do not inherit the attribute.
 */
using System;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class UpdateActionAttribute : Attribute
    {
        public int Id { get; }

        public UpdateActionAttribute(int id)
        {
            Id = id;
        }
    }
}
