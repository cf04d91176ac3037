/*
 * Pairs two image sets under a name, and both sets start as empty sets rather than null.
 */
namespace ScreenDelta.Models;

/// <summary>
/// 旧版（SetA）と新版（SetB）を比べる比較プロジェクト。
/// </summary>
public class ComparisonProject
{
    public string Name { get; set; } = string.Empty;
    public ImageSet SetA { get; set; } = new();
    public ImageSet SetB { get; set; } = new();
}
