using ScreenDelta.Models;
using System.Threading;
using System.Threading.Tasks;

namespace ScreenDelta.Services
{
    /// <summary>
    /// Serwis importu PDF do projektów.
    /// </summary>
    public interface IPdfImportService
    {
        /// <summary>
        /// Pobiera liczbę stron w pliku PDF.
        /// </summary>
        int GetPageCount(string pdfPath);

        /// <summary>
        /// Importuje PDF jako set obrazów.
        /// </summary>
        Task<ImageSet> ImportPdfAsImageSetAsync(string pdfPath, int targetDpi = 150, 
            IProgress<(int Current, int Total, string Message)>? progress = null,
            CancellationToken ct = default);

        /// <summary>
        /// Importuje dwa PDF jako projekt porównania.
        /// </summary>
        Task<ComparisonProject> ImportPdfPairAsComparisonProjectAsync(string pdfPathA, string pdfPathB, 
            string projectName, int targetDpi = 150,
            IProgress<(int Current, int Total, string Message)>? progress = null,
            CancellationToken ct = default);

        /// <summary>
        /// Importuje PDF jako projekt przeglądu.
        /// </summary>
        Task<ReviewProject> ImportPdfAsReviewProjectAsync(string pdfPath, string projectName, 
            int targetDpi = 150,
            IProgress<(int Current, int Total, string Message)>? progress = null,
            CancellationToken ct = default);
    }
}
