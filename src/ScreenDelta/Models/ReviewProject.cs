/*
 * Wraps one image set under a name, and SourceSet starts as an empty set.
 */
namespace ScreenDelta.Models;

/// <summary>
/// 1 つのセットを確認するレビュープロジェクト。
/// </summary>
public class ReviewProject
{
    public string Name { get; set; } = string.Empty;
    public ImageSet SourceSet { get; set; } = new();
}
