/*
 * A capture preset whose Id is a new 32-digit GUID string without hyphens.
 */
namespace ScreenDelta.Models;

/// <summary>
/// キャプチャ設定のプリセット。
/// </summary>
public class CapturePreset
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
}
