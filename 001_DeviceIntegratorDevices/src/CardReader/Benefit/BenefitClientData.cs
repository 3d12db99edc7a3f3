/*
 * Holds a Benefit card's number and the holder's first and last name.
 */
namespace DeviceIntegrator.Devices.CardReader.Benefit
{
    public class BenefitClientData
    {
        public string Name { get; set; }
        public string LastName { get; set; }
        public string CardNumber { get; set; }
    }
}
