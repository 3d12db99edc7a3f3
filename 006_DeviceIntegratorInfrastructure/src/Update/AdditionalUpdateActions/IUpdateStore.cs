using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions
{
    public interface IUpdateStore
    {
        /// <summary>
        /// Update actions are tracked by id. Save and Remove report their outcome through Result.
        /// </summary>
        bool Exist(int id);

        Result Save(int id, string name);

        Result Remove(int id);
    }
}
