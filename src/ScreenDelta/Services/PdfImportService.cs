/*
 * Renders PDF pages to PNG files through Docnet and wraps them as an image set, a review project
 * or a comparison project. ImportPdfAsImageSetAsync does the work: on a worker thread it
 * rasterises each page, saves it in a fresh per-import cache folder, asks the image set service
 * for a thumbnail and appends an ordered item. The two project methods call it once or twice and
 * pass the resulting sets to the project service. For a PDF pair, ScaledProgress maps each
 * import's per-page progress onto one 0–1000 scale, the first half for the old file and the second
 * for the new.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using Docnet.Core;
using ScreenDelta.Lib;
// --- 競合回避のための明示的なエイリアス定義 ---
using SysImageFormat = System.Drawing.Imaging.ImageFormat;
using ScreenDelta.Models;

namespace ScreenDelta.Services;

/// <summary>
/// PDFファイルを取り込み、各ページを画像アイテムとして読み込む機能（Document image comparison）を提供するクラス。
/// ※NuGetパッケージ(Docnet.Core 等)の導入が必須
/// </summary>
public class PdfImportService : IPdfImportService
{
    private readonly IImageSetService _imageSetService;
    private readonly IProjectService _projectService;
    /// <summary>
    /// Root folder for rendered pages; each import writes into its own subfolder here, and this
    /// class never deletes those files.
    /// </summary>
    private readonly string _pdfCacheFolder;

    public PdfImportService(IImageSetService imageSetService, IProjectService projectService)
    {
        _imageSetService = imageSetService;
        _projectService = projectService;
        
        // 高速化のために、PDFから書き出した画像はキャッシュフォルダに一度ファイルとして保存し、
        // サムネイルはImageSetServiceのキャッシュ機能を利用する
        _pdfCacheFolder = Path.Combine(AppPaths.DataDirectory, "pdf_cache");
        // Created up front so imports can create their subfolders directly; CreateDirectory does
        // nothing if the folder already exists.
        Directory.CreateDirectory(_pdfCacheFolder);
    }

    /// <summary>
    /// PDFファイルの総ページ数を取得します。
    /// </summary>
    public int GetPageCount(string pdfPath)
    {
        if (!File.Exists(pdfPath))
        {
            throw new FileNotFoundException("PDFファイルが見つかりません。", pdfPath);
        }

        // The scaling factor does not change the page count, so 1.0 is passed; the reader is
        // disposed when the method returns.
        using var reader = DocLib.Instance.GetDocReader(pdfPath, new(1.0));
        return reader.GetPageCount();
    }

    /// <summary>
    /// PDFの全ページを ImageSet (ImageSetItemコレクション) に変換します。<br/>
    /// </summary>
    public async Task<ImageSet> ImportPdfAsImageSetAsync(string pdfPath, int targetDpi = 150, IProgress<(int Current, int Total, string Message)>? progress = null, CancellationToken ct = default)
    {
        // Rendering and PNG encoding run on a thread-pool thread. The token given to Task.Run only
        // stops the work from starting if it is already cancelled, while the per-page check below
        // stops a running import.
        return await Task.Run(() =>
        {
            if (!File.Exists(pdfPath))
            {
                throw new FileNotFoundException("PDFファイルが見つかりません。", pdfPath);
            }

            string setName = Path.GetFileNameWithoutExtension(pdfPath);
            // The GUID suffix keeps two imports of files with the same name, such as two
            // report.pdf files, from writing into the same folder.
            string fileCacheFolder = Path.Combine(_pdfCacheFolder, $"{setName}_{Guid.NewGuid():N}");
            Directory.CreateDirectory(fileCacheFolder);

            var imageSet = _imageSetService.CreateEmptySet(setName, ImageSetSourceType.ImportedPdf);
            imageSet.SourceFilePath = Path.GetFullPath(pdfPath);

            // PDF sizes are in points at 72 per inch, so the scale is dpi/72. The default 150
            // gives about 2.08, so a 612-point-wide page renders 1275 pixels wide.
            using var reader = DocLib.Instance.GetDocReader(pdfPath, new(targetDpi / 72.0));
            int pageCount = reader.GetPageCount();

            for (int i = 0; i < pageCount; i++)
            {
                // Checked before each page, so cancellation takes effect between pages and leaves
                // the PNGs already written in the cache folder.
                ct.ThrowIfCancellationRequested();
                progress?.Report((i + 1, pageCount, $"PDFページ {i + 1}/{pageCount} を変換中..."));

                using var pageReader = reader.GetPageReader(i);
                int width = pageReader.GetPageWidth();
                int height = pageReader.GetPageHeight();
                byte[] rawBytes = pageReader.GetImage(); // Returns byte[] in 32bppArgb format by default.

                // Zero-padded to three digits so the names sort in page order, e.g. page_007.png.
                string pngPath = Path.Combine(fileCacheFolder, $"page_{i + 1:D3}.png");
                
                // Create Bitmap from Raw Bytes directly (High Performance, No temporary file)
                using (var bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                {
                    var bmpData = bmp.LockBits(new Rectangle(0, 0, width, height), 
                                               System.Drawing.Imaging.ImageLockMode.WriteOnly, 
                                               System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    // Copies the whole rendered buffer into the locked bitmap memory, which is why
                    // the bitmap and the lock use the same 32-bit per-pixel format.
                    Marshal.Copy(rawBytes, 0, bmpData.Scan0, rawBytes.Length);
                    // The bitmap must be unlocked before Save can encode it.
                    bmp.UnlockBits(bmpData);
                    bmp.Save(pngPath, SysImageFormat.Png);
                }

                // サムネイルを生成してキャッシュさせる
                string thumbPath = _imageSetService.GetOrCreateThumbnail(pngPath, 200, 150);

                // Order and Title are one-based to match the page file names.
                var item = new ImageSetItem
                {
                    Order = i + 1,
                    Title = $"{i + 1} ページ",
                    ImagePath = pngPath,
                    ThumbnailPath = thumbPath,
                    CaptureDate = DateTime.Now,
                };

                imageSet.Items.Add(item);
            }

            return imageSet;
        }, ct);
    }

    /// <summary>
    /// 2つのPDFファイルを読み込み、自動比較（ComparisonProject）を作成します。<br/>
    /// 素早くテストして比較結果を確認する需要（ファイルAとファイルBを選択 → 差分検出）に対応。
    /// </summary>
    public async Task<ComparisonProject> ImportPdfPairAsComparisonProjectAsync(string pdfPathA, string pdfPathB, string projectName, int targetDpi = 150, IProgress<(int Current, int Total, string Message)>? progress = null, CancellationToken ct = default)
    {
        // A total of 1000 splits the bar in half: 0–500 for the first file and 500–1000 for the
        // second.
        progress?.Report((0, 1000, "旧版PDFを変換しています..."));
        // The files are converted one after the other. An exception or cancellation in the first
        // import ends the method before the second file is read.
        var setA = await ImportPdfAsImageSetAsync(pdfPathA, targetDpi, ScaledProgress(progress, 0, "旧版"), ct);
        
        progress?.Report((500, 1000, "新版PDFを変換しています..."));
        var setB = await ImportPdfAsImageSetAsync(pdfPathB, targetDpi, ScaledProgress(progress, 500, "新版"), ct);

        // A blank or whitespace-only name falls back to both file names joined by an arrow.
        string finalName = string.IsNullOrWhiteSpace(projectName) 
            ? Path.GetFileNameWithoutExtension(pdfPathA) + " ↔ " + Path.GetFileNameWithoutExtension(pdfPathB) 
            : projectName;

        return _projectService.CreateComparisonProject(finalName, setA, setB);
    }

    /// <summary>
    /// Returns null when there is no outer reporter, so the inner import skips reporting. The tuple
    /// element names differ from the import's parameter, but names do not change a tuple's type, so
    /// the result can be passed straight in.
    /// </summary>
    private static IProgress<(int current, int total, string message)>? ScaledProgress(
        IProgress<(int current, int total, string message)>? outer, int offset, string label)
    {
        if (outer is null) return null;
        return new InlineProgress(p =>
        {
            // Maps page progress into a 500-wide band using integer division. For example, offset
            // 500 with page 3 of 10 gives 500 + 1500/10 = 650. A zero total reports only the
            // offset, and the inner message is replaced.
            int cur = p.total > 0 ? offset + p.current * 500 / p.total : offset;
            outer.Report((cur, 1000, $"{label}PDF: {p.current}/{p.total} ページ目を変換しています..."));
        });
    }

    /// <summary>
    /// Runs the handler synchronously on the reporting thread, unlike Progress&lt;T&gt;, which
    /// posts to the synchronization context it captured.
    /// </summary>
    private sealed class InlineProgress : IProgress<(int current, int total, string message)>
    {
        private readonly Action<(int current, int total, string message)> _handler;
        public InlineProgress(Action<(int current, int total, string message)> handler) { _handler = handler; }
        public void Report((int current, int total, string message) value) => _handler(value);
    }

    /// <summary>
    /// PDFを1つのレビュープロジェクトにインポートします（単一PDFの確認・レビュー）。
    /// </summary>
    public async Task<ReviewProject> ImportPdfAsReviewProjectAsync(string pdfPath, string projectName, int targetDpi = 150, IProgress<(int Current, int Total, string Message)>? progress = null, CancellationToken ct = default)
    {
        // This first report uses a total of 1. After it, the import reports with the page count as
        // the total.
        progress?.Report((0, 1, "PDFを変換しています..."));
        var setA = await ImportPdfAsImageSetAsync(pdfPath, targetDpi, progress, ct);

        string finalName = string.IsNullOrWhiteSpace(projectName) 
            ? Path.GetFileNameWithoutExtension(pdfPath) + " レビュー" 
            : projectName;

        return _projectService.CreateReviewProject(finalName, setA);
    }
}
