using ScreenDelta.Models;

namespace ScreenDelta.Services
{
    public interface IHistoryService
    {
        /// <summary>
        /// Read-only view; history changes go through the methods below.
        /// </summary>
        IReadOnlyList<CaptureHistoryItem> Items { get; }

        /// <summary>
        /// Zdarzenie wywoływane, gdy historia ulegnie zmianie.
        /// </summary>
        event EventHandler? HistoryChanged;

        void Load();
        void Save();
        void AddItem(CaptureHistoryItem item);
        void UpdateItem(CaptureHistoryItem item);
        void DeleteItem(string itemId);
        /// <summary>
        /// Items are addressed by string id; protection decides what ClearUnprotected keeps.
        /// </summary>
        void ToggleProtection(string itemId);

        /// <summary>
        /// Zwraca poprzedni wpis dla danego presetu, pomijając podany element (aktualny).
        /// </summary>
        CaptureHistoryItem? GetPreviousItemForPreset(string presetId, string? currentItemId = null);

        /// <summary>
        /// Usuwa wszystkie niechronione elementy.
        /// </summary>
        void ClearUnprotected();
    }
}
