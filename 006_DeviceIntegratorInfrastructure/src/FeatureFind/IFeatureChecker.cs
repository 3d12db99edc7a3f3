/*
 * Lists the detectable features; each checker reports one feature and whether it exists.
 */
namespace DeviceIntegrator.Infrastructure.FeatureFind
{
    public enum Feature
    {
        Multipay,

        BelveNixFiles
    }

    public interface IFeatureChecker
    {
        (Feature Feature, bool Exists) CheckFeature();
    }
}
