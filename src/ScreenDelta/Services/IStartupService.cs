/*
 * Queries and toggles launch at startup; SetStartup reports back a string.
 */
namespace ScreenDelta.Services;

public interface IStartupService
{
    bool IsStartupEnabled();
    string SetStartup(bool enable);
}
