/*
 * One page or image of a set, with its image file, its thumbnail and its order. CaptureDate is
 * DateTime.MinValue unless it is set.
 */
namespace ScreenDelta.Models;

/// <summary>
/// 画像セットの 1 ページ（1 画像）。
/// </summary>
public class ImageSetItem
{
    public int Order { get; set; }
    public string Title { get; set; } = string.Empty;
    public string ImagePath { get; set; } = string.Empty;
    public string ThumbnailPath { get; set; } = string.Empty;
    public string? CapturePresetId { get; set; }
    public DateTime CaptureDate { get; set; }
}
