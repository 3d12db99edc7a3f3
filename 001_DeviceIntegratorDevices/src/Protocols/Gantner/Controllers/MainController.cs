/*
 * Builds and holds one set of Gantner controllers: a JsonInterfaceController for the TCP link, a
 * CommandController typed by the request and response bases, and a CommunicationController wired
 * to both. The command descriptions come either from an embedded resource stream or from a list.
 * Because the constructors are private, instances are created only through the two GetInstance
 * factories.
 */
using System.IO;
using System.Collections.Generic;
using DeviceIntegrator.Devices.Protocols.Gantner.Enums;
using DeviceIntegrator.Devices.Protocols.Gantner.Entities;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Controllers
{
    public class MainController<TRequest, TResponse> : IMainController, IGantnerController
        where TRequest : GenericRequest
        where TResponse : GenericResponse
    {
        private MainController(Stream stream)
        {
            this.JsonInterfaceController = new JsonInterfaceController();
            this.CommandController = new CommandController<TRequest, TResponse>(stream);

            // CommunicationController subscribes to the JSON controller's DataReceived in its
            // constructor, so both of the other controllers must exist first.
            this.CommunicationController = new CommunicationController(this.CommandController, this.JsonInterfaceController);
        }

        private MainController(List<CommandDocumentationEntity> commands)
        {
            this.JsonInterfaceController = new JsonInterfaceController();
            this.CommandController = new CommandController<TRequest, TResponse>(commands);

            this.CommunicationController = new CommunicationController(this.CommandController, this.JsonInterfaceController);
        }

        public static MainController<TRequest, TResponse> GetInstance(string commandsResourceFile)
        {
            // The resource is looked up in the assembly that defines CommandBase. The stream is
            // disposed once GetInstance returns, so the CommandController constructor must read
            // everything it needs from it before then.
            using (var stream = typeof(CommandBase).Assembly.GetManifestResourceStream(commandsResourceFile))
            {
                return new MainController<TRequest, TResponse>(stream);
            }
        }

        public static MainController<TRequest, TResponse> GetInstance(List<CommandDocumentationEntity> commands)
        {
            return new MainController<TRequest, TResponse>(commands);
        }

        public ICommandController CommandController { get; private set; }

        public ICommunicationController CommunicationController { get; private set; }

        public IJsonInterfaceController JsonInterfaceController { get; private set; }
    }
}
