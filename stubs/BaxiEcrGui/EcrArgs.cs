// Stand-in for the Nets BAXI ECR GUI library (part of a payment terminal's SDK): the arguments of
// the control's ECR-window calls, holding what they are given.
namespace BaxiEcrGui
{
    public class AdministrationArgsEcr
    {
    }

    public class SendJsonArgsEcr
    {
        public SendJsonArgsEcr(string jsonData)
        {
            JsonData = jsonData;
        }

        public string JsonData { get; }
    }
}
