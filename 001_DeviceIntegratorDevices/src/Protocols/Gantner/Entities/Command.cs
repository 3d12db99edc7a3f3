/*
 * Wraps a documentation entry for lookup. Name is copied at construction, so renaming the entry
 * afterwards doesn't change Name or ToString.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Entities
{
    public class Command
    {
        private readonly string _name; 

        public Command(CommandDocumentationEntity commandDescription)
        {
            _name = commandDescription.Name;
            CommandDescription = commandDescription;
        }

        public string Name => _name;

        public CommandDocumentationEntity CommandDescription { get; private set; }
        
        public override string ToString()
        {
            return _name;
        }
    }
}
