/*
 * Builds a catalogue of command descriptions from JSON or a list and gives each one a CLR type to
 * deserialise into. It then uses the catalogue to turn JSON into command objects, and objects into
 * JSON. Incoming text is matched by its Caption property, optionally narrowed to commands
 * supported by a device type, and then deserialised into the described type or a type the caller
 * passes. Both directions use JsonEnumTypeConverter, so enums travel as name strings. The
 * catalogue is fixed once the constructor returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Notification;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;
using DeviceIntegrator.Devices.Protocols.Gantner.Converters;
using DeviceIntegrator.Devices.Protocols.Gantner.Entities;
using DeviceIntegrator.Devices.Protocols.Gantner.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Controllers
{
    public class CommandController<TRequest, TResponse> : ICommandController, IGantnerController
        where TRequest : GenericRequest
        where TResponse : GenericResponse
    {
        #region Fields
        /// <summary>
        /// Assigned once by Initialize and exposed through AllCommands.
        /// </summary>
        private List<Command> _allCommands;
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructors
        /// <summary>
        /// The StreamReader's using also disposes the passed stream. The content must be a JSON
        /// array of documentation entries.
        /// </summary>
        public CommandController(Stream commandsResourceStream)
        {
            List<CommandDocumentationEntity> commandDocumentationEntities;

            using (var streamReader = new StreamReader(commandsResourceStream))
            {
                var jsonString = streamReader.ReadToEnd();
                commandDocumentationEntities = InternalDeserialize<List<CommandDocumentationEntity>>(jsonString);
            }

            Initialize(commandDocumentationEntities);
        }

       /// <summary>
       /// The list is changed in place: ClassType values are filled in and missing authentication
       /// entries are appended.
       /// </summary>
       public CommandController(List<CommandDocumentationEntity> commands)
        {
            Initialize(commands);
        }
        #endregion

        #region Properties
        public List<Command> AllCommands { get { return _allCommands; } }
        #endregion

        /// <summary>
        /// The output is indented, null properties are left out and enums are written as names.
        /// Exceptions are logged at debug level and rethrown.
        /// </summary>
        public string CreateJsonFromCommand(object command)
        {
            try
            {                
                Logger.Debug("Converting command to json: {0}", command?.Dump());

                var jsonSerializer = new JsonSerializerSettings()
                {
                    Converters = { new JsonEnumTypeConverter() },
                    Formatting = Formatting.Indented,
                    NullValueHandling = NullValueHandling.Ignore
                };

                return JsonConvert.SerializeObject(command, jsonSerializer);
            }
            catch (Exception e)
            {
                Logger.Debug(e, "Exception occured on converting command to json: {0}", command?.Dump());                
                throw;
            }             
        }

        /// <summary>
        /// Returns null when no catalogue entry matches. When the Caption can't be read, the name
        /// falls back to empty, which matches only an entry with an empty name. Exceptions from the
        /// final deserialisation are not caught here.
        /// </summary>
        public CommandBase CreateCommandFromJson(string rawData, Type classType = null, ManagedDeviceType? deviceType = null)
        {
            var commandName = GetCommandNameOrDefault(rawData) ?? string.Empty;

            var command = FindCommand(commandName, deviceType);

            if (command == null)
            {
                Logger.Debug("Command with name {0} (for device '{1}') not found", commandName, deviceType?.ToString() ?? "<empty>");
                return null;
            }

            return (CommandBase)InternalDeserialize(rawData, classType ?? command.CommandDescription.ClassType);
        }

        /// <summary>
        /// Names match ignoring case. With a device type, SingleOrDefault throws if two entries
        /// with that name support the device. Without one, the first entry in catalogue order wins.
        /// </summary>
        private Command FindCommand(string commandName, ManagedDeviceType? deviceType)
        {           
            if (deviceType.HasValue)
            {
                return _allCommands
                    .Where(x => x.Name.Equals(commandName, StringComparison.InvariantCultureIgnoreCase))
                    .Where(x => x.CommandDescription.SupportedDevices.Contains(deviceType.Value))
                    .SingleOrDefault();
            }

            return _allCommands
                .Where(x => x.Name.Equals(commandName, StringComparison.InvariantCultureIgnoreCase))
                .FirstOrDefault();
        }

        private void Initialize(List<CommandDocumentationEntity> commands)
        {
            // Entries that already carry a ClassType keep it. Request and response kinds get
            // TRequest or TResponse according to IsRequest, server notifications get
            // GenericNotification, and any other kind keeps a null ClassType.
            foreach (var commandDescription in commands)
            {
                if (commandDescription.ClassType != null)
                    continue;
                
                if (commandDescription.CommandType == CommandType.ClientRequest
                    || commandDescription.CommandType == CommandType.ClientResponse
                    || commandDescription.CommandType == CommandType.Both
                    || commandDescription.CommandType == CommandType.ServerResponse)
                {
                    if (commandDescription.IsRequest)
                        commandDescription.ClassType = typeof(TRequest);
                    else
                        commandDescription.ClassType = typeof(TResponse);
                }
                else if (commandDescription.CommandType == CommandType.ServerNotification)
                    commandDescription.ClassType = typeof(GenericNotification);
            }

            // Runs after the loop, so the appended authentication entries keep their concrete
            // types.
            InitializeAuthenticationCommands(ref commands);

            _allCommands = commands.Select(x => new Command(x)).ToList();
        }

        private static void InitializeAuthenticationCommands(ref List<CommandDocumentationEntity> commands)
        {
            // string.Equals here is ordinal and case-sensitive, unlike FindCommand. An existing
            // entry with this name is left as it is.
            if (!commands.Any(c => c.Name.Equals(nameof(AuthenticationRequestA)))) 
            {
                commands.Add(new CommandDocumentationEntity()
                {
                    Group = GroupEnum.GeneralCommands,
                    CommandType = CommandType.ClientRequest,
                    IsRequest = true,
                    Name = nameof(AuthenticationRequestA),
                    ClassType = typeof(AuthenticationRequestA)
                });
            }

            if (!commands.Any(c => c.Name.Equals(nameof(AuthenticationRequestB))))
            {
                commands.Add(new CommandDocumentationEntity()
                {
                    Group = GroupEnum.GeneralCommands,
                    CommandType = CommandType.ClientRequest,
                    IsRequest = true,
                    Name = nameof(AuthenticationRequestB),
                    ClassType = typeof(AuthenticationRequestB)
                });
            }

            if (!commands.Any(c => c.Name.Equals(nameof(AuthenticationResponseA))))
            {
                commands.Add(new CommandDocumentationEntity()
                {
                    Group = GroupEnum.GeneralCommands,
                    CommandType = CommandType.ServerResponse,
                    IsRequest = false,
                    Name = nameof(AuthenticationResponseA),
                    ClassType = typeof(AuthenticationResponseA)
                });
            }

            if (!commands.Any(c => c.Name.Equals(nameof(AuthenticationResponseB))))
            {
                commands.Add(new CommandDocumentationEntity()
                {
                    Group = GroupEnum.GeneralCommands,
                    CommandType = CommandType.ServerResponse,
                    IsRequest = false,
                    Name = nameof(AuthenticationResponseB),
                    ClassType = typeof(AuthenticationResponseB)
                });
            }
        }

        #region Private Helpers
        private T InternalDeserialize<T>(string json)
        {
            return (T)InternalDeserialize(json, typeof(T));
        }

        /// <summary>
        /// The same enum converter as for output, so group labels and enum names in the catalogue
        /// JSON parse.
        /// </summary>
        private object InternalDeserialize(string json, Type type)
        {
            var jsonSerializer = new JsonSerializerSettings()
            {
                Converters = { new JsonEnumTypeConverter() }
            };

            return JsonConvert.DeserializeObject(json, type, jsonSerializer);
        }

        /// <summary>
        /// Returns the Caption value as plain text, or null when it is absent. It also returns null
        /// when the text doesn't parse as a JSON object, which is logged as an error.
        /// </summary>
        private static string GetCommandNameOrDefault(string rawData)
        {
            const string captionPropertyName = nameof(GenericRequest.Caption);

            try
            {
                if (JObject.Parse(rawData).TryGetValue(captionPropertyName, out var commandNameToken))
                    return commandNameToken.ToString();

                Logger.Debug("The {0} json doesn't contain the {1} property.", rawData, captionPropertyName);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Exception occured when reading the {0} field from json {1}", captionPropertyName, rawData);
            }

            return null;
        }
        #endregion
    }
}
