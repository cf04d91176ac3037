/*
 * Manages capture presets: Load and Save persist them, edits and lookups go by preset id, and
 * GetPreset may return null.
 */
using ScreenDelta.Models;

namespace ScreenDelta.Services
{
    public interface IPresetService
    {
        IReadOnlyList<CapturePreset> Presets { get; }
        void Load();
        void Save();
        void AddPreset(CapturePreset preset);
        void UpdatePreset(CapturePreset preset);
        void DeletePreset(string presetId);
        CapturePreset? GetPreset(string presetId);
    }
}
