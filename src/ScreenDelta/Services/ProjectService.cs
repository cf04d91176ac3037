/*
 * Builds comparison and review projects in memory from image sets that already exist. In the
 * example, PdfImportService receives one instance of this class. The create methods touch no files
 * and check nothing: each argument is stored exactly as given. A null name replaces the empty
 * default. The sets are referenced rather than copied, so later edits to an ImageSet show through
 * the project.
 */
using ScreenDelta.Models;

namespace ScreenDelta.Services;

/// <summary>
/// 比較・レビュープロジェクトの作成。
/// </summary>
public class ProjectService : IProjectService
{
    public string ProjectsFolder => throw new NotImplementedException();

    /// <summary>
    /// For example, CreateComparisonProject("v1 vs v2", a, b) returns a project whose SetA is the
    /// very object a and whose SetB is b. The order of the arguments decides which set is A and
    /// which is B.
    /// </summary>
    public ComparisonProject CreateComparisonProject(string name, ImageSet setA, ImageSet setB)
    {
        return new ComparisonProject { Name = name, SetA = setA, SetB = setB };
    }

    /// <summary>
    /// The returned project's SourceSet is the same ImageSet instance that was passed in.
    /// </summary>
    public ReviewProject CreateReviewProject(string name, ImageSet sourceSet)
    {
        return new ReviewProject { Name = name, SourceSet = sourceSet };
    }

    public Task BatchAutoAlignAsync(ComparisonProject project,
        IProgress<(int pageIndex, int totalPages, string message)>? progress, CancellationToken ct) => throw new NotImplementedException();

    public Task BatchDifferenceAnalysisAsync(ComparisonProject project,
        IProgress<(int pageIndex, int totalPages, string message)>? progress, CancellationToken ct) => throw new NotImplementedException();

    public Task AnalyzePageAsync(ComparisonPageItem page, bool autoAlign, CancellationToken ct = default) => throw new NotImplementedException();

    public IReadOnlyList<ComparisonPageItem> ShiftPageSide(ComparisonProject project, int index, bool newSide, bool insertBlank) => throw new NotImplementedException();

    public string GetDefaultProjectFilePath(ComparisonProject project) => throw new NotImplementedException();

    public string GetDefaultProjectFilePath(ReviewProject project) => throw new NotImplementedException();

    public Task SaveComparisonProjectAsync(ComparisonProject project, string? customFilePath = null) => throw new NotImplementedException();

    public Task<ComparisonProject?> LoadComparisonProjectAsync(string filePath) => throw new NotImplementedException();

    public Task SaveReviewProjectAsync(ReviewProject project, string? customFilePath = null) => throw new NotImplementedException();

    public Task<ReviewProject?> LoadReviewProjectAsync(string filePath) => throw new NotImplementedException();

    public Task<(ComparisonProject? comparison, ReviewProject? review)> LoadAnyProjectAsync(string filePath) => throw new NotImplementedException();

    public List<SavedProjectInfo> GetSavedProjects() => throw new NotImplementedException();
}
