using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Text;

namespace ScreenDelta.Tests;

/// <summary>Input the tests make for themselves, and the temporary data folder they all share.</summary>
internal static class TestFiles
{
    // AppPaths.DataDirectory lies under LocalApplicationData, which is $XDG_DATA_HOME off Windows.
    [ModuleInitializer]
    internal static void PointDataFolderAtTemp() =>
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewFolder());

    public static string NewFolder() => Directory.CreateTempSubdirectory("screendelta-tests-").FullName;

    public static string WritePng(string path, int width, int height, Color color)
    {
        using var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using (var g = Graphics.FromImage(bitmap))
            g.Clear(color);
        bitmap.Save(path, ImageFormat.Png);
        return path;
    }

    /// <summary>A PDF of blank 144 x 72 pt pages, written as a few lines of text.</summary>
    public static string WritePdf(string path, int pages)
    {
        var kids = string.Join(" ", Enumerable.Range(3, pages).Select(n => $"{n} 0 R"));
        var pdf = new StringBuilder("%PDF-1.4\n1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n")
            .Append($"2 0 obj << /Type /Pages /Kids [{kids}] /Count {pages} >> endobj\n");
        for (int n = 3; n < 3 + pages; n++)
            pdf.Append($"{n} 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 144 72] >> endobj\n");
        File.WriteAllText(path, pdf.Append("trailer << /Root 1 0 R >>\n%%EOF\n").ToString());
        return path;
    }
}
