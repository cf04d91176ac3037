using System.Drawing;
using ScreenDelta.Models;
using ScreenDelta.Services;

namespace ScreenDelta.Tests;

public class PdfImportServiceTests
{
    private readonly PdfImportService _service = new(new ImageSetService(new SettingsService()), new ProjectService());
    private readonly string _folder = TestFiles.NewFolder();

    [Fact]
    public async Task MissingPdf_RaisesFileNotFound()
    {
        var missing = Path.Combine(_folder, "missing.pdf");

        Assert.Throws<FileNotFoundException>(() => _service.GetPageCount(missing));
        await Assert.ThrowsAsync<FileNotFoundException>(() => _service.ImportPdfAsImageSetAsync(missing));
    }

    [Fact]
    public async Task Pdf_BecomesAnImageSetWithAPngAndAThumbnailPerPage()
    {
        var pdf = TestFiles.WritePdf(Path.Combine(_folder, "doc.pdf"), 2);

        var set = await _service.ImportPdfAsImageSetAsync(pdf, targetDpi: 144);

        Assert.Equal(2, _service.GetPageCount(pdf));
        Assert.Equal(("doc", ImageSetSourceType.ImportedPdf, pdf), (set.Name, set.SourceType, set.SourceFilePath));
        Assert.Equal(new[] { (1, "1 ページ"), (2, "2 ページ") }, set.Items.Select(i => (i.Order, i.Title)));
        foreach (var item in set.Items)
        {
            using (var page = new Bitmap(item.ImagePath))
                Assert.Equal(new Size(288, 144), page.Size); // 144 x 72 pt at 144 dpi
            Assert.NotEqual(item.ImagePath, item.ThumbnailPath);
            Assert.True(File.Exists(item.ThumbnailPath));
        }
    }

    [Fact]
    public async Task Pdfs_BecomeComparisonAndReviewProjects_WithDefaultNames()
    {
        var oldPdf = TestFiles.WritePdf(Path.Combine(_folder, "old.pdf"), 1);
        var newPdf = TestFiles.WritePdf(Path.Combine(_folder, "new.pdf"), 3);
        var reports = new List<(int Current, int Total, string Message)>();

        var comparison = await _service.ImportPdfPairAsComparisonProjectAsync(oldPdf, newPdf, " ", 72, new Reports(reports));
        var review = await _service.ImportPdfAsReviewProjectAsync(newPdf, "");
        var named = await _service.ImportPdfAsReviewProjectAsync(newPdf, "Spec v2", 72);

        Assert.Equal(("old ↔ new", 1, 3), (comparison.Name, comparison.SetA.Items.Count, comparison.SetB.Items.Count));
        Assert.Equal(("new レビュー", 3), (review.Name, review.SourceSet.Items.Count));
        Assert.Equal("Spec v2", named.Name);
        // The two imports share one scale: the old PDF up to 500, the new one up to 1000.
        Assert.Equal(new[] { 0, 500, 500, 666, 833, 1000 }, reports.Select(r => r.Current));
        Assert.All(reports, r => Assert.Equal(1000, r.Total));
    }

    private sealed class Reports(List<(int Current, int Total, string Message)> list) : IProgress<(int Current, int Total, string Message)>
    {
        public void Report((int Current, int Total, string Message) value) => list.Add(value);
    }
}
