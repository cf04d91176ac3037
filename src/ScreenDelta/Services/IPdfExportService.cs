using ScreenDelta.Models;
using System.Threading;
using System.Threading.Tasks;

namespace ScreenDelta.Services
{
    /// <summary>
    /// Serwis eksportu raportów PDF.
    /// </summary>
    public interface IPdfExportService
    {
        /// <summary>
        /// Eksportuje projekt porównania do PDF.
        /// </summary>
        Task ExportComparisonReportAsync(ComparisonProject project, PdfExportSettings settings, 
            IProgress<(int Current, int Total, string Message)>? progress, 
            CancellationToken ct);

        /// <summary>
        /// Eksportuje projekt przeglądu do PDF.
        /// </summary>
        Task ExportReviewReportAsync(ReviewProject project, PdfExportSettings settings,
            IProgress<(int Current, int Total, string Message)>? progress,
            CancellationToken ct);
    }
}
