using System.Collections.Generic;
using System.Threading.Tasks;
using ScreenDelta.Models;

namespace ScreenDelta.Services
{
    /// <summary>
    /// Serwis zarządzania setami obrazów.
    /// </summary>
    public interface IImageSetService
    {
        /// <summary>
        /// Tworzy pusty set obrazów.
        /// </summary>
        ImageSet CreateEmptySet(string name, ImageSetSourceType sourceType = ImageSetSourceType.Capture);

        /// <summary>
        /// Tworzy set z listy plików obrazów.
        /// </summary>
        Task<ImageSet> CreateSetFromImagesAsync(string name, IEnumerable<string> imagePaths);

        /// <summary>
        /// Dodaje obraz do setu.
        /// </summary>
        Task<ImageSetItem> AddImageToSetAsync(ImageSet set, string imagePath, string? presetId = null, string? title = null);

        /// <summary>
        /// Usuwa element z setu.
        /// </summary>
        void RemoveItem(ImageSet set, ImageSetItem item);

        /// <summary>
        /// Zmienia kolejność elementów w secie.
        /// </summary>
        void ReorderItems(ImageSet set, int oldIndex, int newIndex);

        /// <summary>
        /// Tworzy lub pobiera thumbnail dla obrazu.
        /// </summary>
        string? GetOrCreateThumbnail(string imagePath, int maxWidth = 200, int maxHeight = 150);

        /// <summary>
        /// Zapisuje set do pliku.
        /// </summary>
        Task SaveSetAsync(ImageSet set, string? customFilePath = null);

        /// <summary>
        /// Ładuje set z pliku.
        /// </summary>
        Task<ImageSet?> LoadSetAsync(string filePath);

        /// <summary>
        /// Zwraca listę zapisanych setów.
        /// </summary>
        List<ImageSet> GetSavedSets();
    }
}
