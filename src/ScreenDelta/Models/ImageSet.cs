/*
 * An image set records its source kind and its items. Each new set gets a fresh hyphenless GUID Id
 * and its local creation time, and starts with an empty item list.
 */
namespace ScreenDelta.Models;

public enum ImageSetSourceType
{
    Capture,
    ImportedImages,
    ImportedPdf
}

/// <summary>
/// 画像セット。ImageSetService が JSON で保存・読み込みする。
/// </summary>
public class ImageSet
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; } = string.Empty;
    public ImageSetSourceType SourceType { get; set; }
    public string? SourceFilePath { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    public List<ImageSetItem> Items { get; set; } = new();
}
