using System.Drawing;
using System.Drawing.Imaging;
using ScreenDelta.Models;
using ScreenDelta.Services;

namespace ScreenDelta.Tests;

public class MarkupServiceTests
{
    [Fact]
    public void SaveRenderedMarkup_DrawsEachObjectWhereItStands_IntoANewFolder()
    {
        var folder = TestFiles.NewFolder();
        var basePath = Path.Combine(folder, "base.png");
        using (var checker = new Bitmap(200, 150, PixelFormat.Format32bppArgb))
        {
            // A 4 px checkerboard, so that a blur changes the pixels it covers.
            for (int y = 0; y < 150; y++)
                for (int x = 0; x < 200; x++)
                    checker.SetPixel(x, y, (x / 4 + y / 4) % 2 == 0 ? Color.Black : Color.White);
            checker.Save(basePath, ImageFormat.Png);
        }
        var document = new MarkupDocument
        {
            Objects =
            {
                new() { Type = MarkupObjectType.Rectangle, X = 10, Y = 10, Width = 40, Height = 30, StrokeColor = "#FF0000", StrokeWidth = 3 },
                new() { Type = MarkupObjectType.Arrow, StartX = 10, StartY = 80, EndX = 60, EndY = 80, StrokeColor = "#00FF00", StrokeWidth = 3 },
                new() { Type = MarkupObjectType.Freehand, StrokeColor = "#0000FF", StrokeWidth = 3, Points = { new(70, 10), new(100, 10) } },
                new() { Type = MarkupObjectType.Text, X = 110, Y = 10, Text = "Hi", FontSize = 12 },
                new() { Type = MarkupObjectType.NumberMarker, X = 30, Y = 120, Number = 7 },
                new() { Type = MarkupObjectType.BlurMosaic, X = 120, Y = 60, Width = 40, Height = 40, BlurRadius = 9 },
            },
        };
        var destination = Path.Combine(folder, "out", "nested", "markup.png");

        new MarkupService(new ImageProcessingService()).SaveRenderedMarkup(basePath, document, destination);

        using var before = new Bitmap(basePath);
        using var after = new Bitmap(destination);
        Assert.Equal(Color.FromArgb(255, 255, 0, 0), ColorAt(after, 10, 25));      // rectangle's left edge, in its colour
        Assert.NotEqual(ColorAt(before, 35, 80), ColorAt(after, 35, 80));      // arrow shaft
        Assert.NotEqual(ColorAt(before, 58, 80), ColorAt(after, 58, 80));      // arrow head
        Assert.NotEqual(ColorAt(before, 85, 10), ColorAt(after, 85, 10));      // freehand stroke
        Assert.NotEqual(ColorAt(before, 112, 12), ColorAt(after, 112, 12));    // text and its backdrop
        Assert.NotEqual(ColorAt(before, 30, 120), ColorAt(after, 30, 120));    // marker
        Assert.NotEqual(ColorAt(before, 140, 80), ColorAt(after, 140, 80));    // blurred area
        foreach (var (x, y) in new[] { (190, 140), (100, 50), (190, 40) })     // away from all
            Assert.Equal(ColorAt(before, x, y), ColorAt(after, x, y));
    }

    private static Color ColorAt(Bitmap bitmap, int x, int y) => Color.FromArgb(bitmap.GetPixel(x, y).ToArgb());
}
