/*
 * Registers hotkey bindings for a window; UpdateBindings returns success and lists failures in
 * errors.
 */
using ScreenDelta.Models;

namespace ScreenDelta.Services
{
    public interface IHotkeyService : IDisposable
    {
        void Initialize(nint windowHandle);
        bool UpdateBindings(IEnumerable<HotkeyBinding> bindings, Action<string> onHotkeyPressed, out List<string> errors);
        void UnregisterAll();
    }
}
