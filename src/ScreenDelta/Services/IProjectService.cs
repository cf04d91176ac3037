/*
 * Declares the project operations the app relies on. It creates comparison projects from two image
 * sets and review projects from one. It runs alignment and difference analysis asynchronously,
 * either over a whole project or per page, with cancellation. It also shifts pages between sides,
 * and saves, loads and lists saved projects.
 */
using ScreenDelta.Models;

namespace ScreenDelta.Services;

public interface IProjectService
{
    string ProjectsFolder { get; }

    ComparisonProject CreateComparisonProject(string name, ImageSet setA, ImageSet setB);
    ReviewProject CreateReviewProject(string name, ImageSet sourceSet);

    /// <summary>
    /// Progress reports carry the page index, the total page count and a message. The progress
    /// argument is nullable, so callers may pass null.
    /// </summary>
    Task BatchAutoAlignAsync(ComparisonProject project,
        IProgress<(int pageIndex, int totalPages, string message)>? progress, CancellationToken ct);
    Task BatchDifferenceAnalysisAsync(ComparisonProject project,
        IProgress<(int pageIndex, int totalPages, string message)>? progress, CancellationToken ct);

    Task AnalyzePageAsync(ComparisonPageItem page, bool autoAlign, CancellationToken ct = default);

    IReadOnlyList<ComparisonPageItem> ShiftPageSide(ComparisonProject project, int index, bool newSide, bool insertBlank);

    string GetDefaultProjectFilePath(ComparisonProject project);
    string GetDefaultProjectFilePath(ReviewProject project);

    Task SaveComparisonProjectAsync(ComparisonProject project, string? customFilePath = null);
    Task<ComparisonProject?> LoadComparisonProjectAsync(string filePath);

    Task SaveReviewProjectAsync(ReviewProject project, string? customFilePath = null);
    Task<ReviewProject?> LoadReviewProjectAsync(string filePath);

    /// <summary>
    /// Both tuple elements are nullable, so the caller has to check each one.
    /// </summary>
    Task<(ComparisonProject? comparison, ReviewProject? review)> LoadAnyProjectAsync(string filePath);

    List<SavedProjectInfo> GetSavedProjects();
}
