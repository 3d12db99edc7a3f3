/*
 * Immutable wrapper around a State value, set once in the constructor and only read afterward.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command
{
    public sealed class ModuleState
    {
        public enum State
        {
            Opened = 0,
            Closed = 1,
            Error = 2,
            Failed = 3
        }

        public ModuleState(State value)
        {
            Value = value;
        }

        public State Value
        {
            get;
            private set;
        }
    }
}
