/*
 * Placeholder argument for executors whose command takes no input; the static constructor creates
 * the single shared instance once.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Executor
{
    public class EmptyExecutorInput
    {
        private static readonly EmptyExecutorInput _instance;

        static EmptyExecutorInput()
        {
            _instance = new EmptyExecutorInput();
        }
        
        public static EmptyExecutorInput Instance => _instance;
    }
}
