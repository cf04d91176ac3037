/*
 * Holds the markup objects for one image in a list that starts out empty.
 */
namespace ScreenDelta.Models;

/// <summary>
/// 画像の上に描くマークアップ（注釈）の一式。
/// </summary>
public class MarkupDocument
{
    public List<MarkupObject> Objects { get; set; } = new();
}
