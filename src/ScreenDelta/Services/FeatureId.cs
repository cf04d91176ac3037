namespace ScreenDelta.Services;

public enum FeatureId
{
}
