/*
 * Answers whether a given feature may be used and whether Pro access exists.
 */
namespace ScreenDelta.Services
{
    public interface IFeatureGate
    {
        bool CanUse(FeatureId feature);
        bool HasProAccess { get; }
    }
}
