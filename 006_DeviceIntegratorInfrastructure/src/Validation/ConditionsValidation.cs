/*
 * Turns boolean checks into contract validations: each method throws ContractValidationException
 * with the message unless the condition has the expected value.
 */
namespace DeviceIntegrator.Infrastructure.Validation
{
    public class ConditionsValidation
    {
        public void ShouldBeTrue(bool condition, string message)
        {
            ContractValidation.Validate(() => condition, message);
        }

        public void ShouldNotBeTrue(bool condition, string message)
        {
            ContractValidation.Validate(() => !condition, message);
        }
    }
}
