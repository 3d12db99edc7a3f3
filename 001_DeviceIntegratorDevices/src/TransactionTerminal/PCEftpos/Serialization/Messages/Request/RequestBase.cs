/*
 * Base of every request. A subclass marks its fields with SerializeField(order, width) and its
 * command code with PCEftposMessage, and ToString joins the property values in that order. The
 * start flag '#', four-digit length, command code and sub-code form a header common to all
 * requests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StructureMap.TypeRules;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request 
{
    public abstract class RequestBase
    {
        public const int PREVIOUS_CONTAIN = 0;
        private readonly IEnumerable<PropertyInfo> _cachedProps;
        private const int LENGTH_FIELD_SIZE = 4;

        [SerializeField(1, 1)]
        public string StartFlag => "#";

        [SerializeField(2, LENGTH_FIELD_SIZE)]
        public string Length => CalculateLength().ToString().PadLeft(LENGTH_FIELD_SIZE, '0');

        [SerializeField(3, 1)]
        public char CommandCode => GetType().GetCustomAttribute<PCEftposMessageAttribute>().Code;

        [SerializeField(4, 1)]
        public string SubCode { get; }

        protected RequestBase(string subCode)
        {
            SubCode = subCode;
            // GetType() already returns the subclass here, so its properties are cached too. Only
            // the PropertyInfo objects are kept, and values are read later, after the subclass
            // constructor has set them.
            _cachedProps = GetProperties();
        }

        private int CalculateLength() 
            => _cachedProps.Select(x => x.GetCustomAttribute<SerializeFieldAttribute>()).Sum(x => x.Length);

        private List<PropertyInfo> GetProperties()
            => this.GetType().GetProperties().Where(x => x.HasAttribute<SerializeFieldAttribute>())
                .OrderBy(x => x.GetCustomAttribute<SerializeFieldAttribute>().Order).ToList();

        public override string ToString() => string.Join(string.Empty, _cachedProps.Select(n => n.GetValue(this).ToString()));
    }
}
