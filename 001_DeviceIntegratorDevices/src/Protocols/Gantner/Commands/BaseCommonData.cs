using System.Collections.Generic;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands
{
    /// <summary>
    /// Defines the base command data.
    /// </summary>
    public abstract class BaseCommonData
    {
        /// <summary>
        /// Not null after construction, but the public setter can replace it, including with null.
        /// </summary>
        private Dictionary<string, object> _parameters;

        /// <summary>
        /// Initializes the <see cref="BaseCommonData"/> class.
        /// </summary>
        protected BaseCommonData()
        {
            this._parameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// Newtonsoft writes the public properties of the runtime type. Attributes on the
        /// Parameters overrides ([JsonIgnore], [JsonExtensionData]) decide whether the dictionary
        /// is left out or flattened.
        /// </summary>
        public virtual string Serialize()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Gets or sets a <see cref="Dictionary{TKey,TValue}"/> representing the list of parameters associated with the command.
        /// </summary>
        public virtual Dictionary<string, object> Parameters
        {
            get { return this._parameters; }
            set { this._parameters = value; }
        }
    }
}
