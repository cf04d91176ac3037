/*
 * Declares loading, saving and wholesale replacement of the application's settings.
 */
using ScreenDelta.Models;

namespace ScreenDelta.Services;

public interface ISettingsService
{
    AppSettings Settings { get; }
    void Load();
    void Save();
    void Update(AppSettings newSettings);
}
