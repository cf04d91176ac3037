using System.Drawing;
using ScreenDelta.Models;
using ScreenDelta.Services;

namespace ScreenDelta.Tests;

public class ImageSetServiceTests
{
    private readonly ImageSetService _service = new(new SettingsService());
    private readonly string _folder = TestFiles.NewFolder();

    [Fact]
    public async Task SetFromImages_SkipsMissingPaths_AndKeepsOrderNumberedThroughEdits()
    {
        var a = TestFiles.WritePng(Path.Combine(_folder, "a.png"), 40, 30, Color.Red);
        var b = TestFiles.WritePng(Path.Combine(_folder, "b.png"), 40, 30, Color.Green);
        var c = TestFiles.WritePng(Path.Combine(_folder, "c.png"), 40, 30, Color.Blue);

        var set = await _service.CreateSetFromImagesAsync("pages", new[] { a, Path.Combine(_folder, "missing.png"), b });
        Assert.Equal(ImageSetSourceType.ImportedImages, set.SourceType);
        Assert.Equal(new[] { (1, "Page 01", a), (2, "Page 02", b) }, set.Items.Select(i => (i.Order, i.Title, i.ImagePath)));
        Assert.All(set.Items, i => Assert.True(File.Exists(i.ThumbnailPath)));

        var added = await _service.AddImageToSetAsync(set, c, presetId: "preset-1");
        Assert.Equal((3, "Page 03", "preset-1"), (added.Order, added.Title, added.CapturePresetId));

        _service.RemoveItem(set, set.Items[0]);
        Assert.Equal(new[] { (1, b), (2, c) }, set.Items.Select(i => (i.Order, i.ImagePath)));
        _service.ReorderItems(set, 1, 0);
        _service.ReorderItems(set, 0, 5); // out of range: nothing moves
        Assert.Equal(new[] { (1, c), (2, b) }, set.Items.Select(i => (i.Order, i.ImagePath)));
    }

    [Fact]
    public void Thumbnail_FitsTheBoxKeepingAspect_AndIsReused()
    {
        var image = TestFiles.WritePng(Path.Combine(_folder, "wide.png"), 400, 100, Color.Teal);

        var thumb = _service.GetOrCreateThumbnail(image, 200, 150);
        using (var bitmap = new Bitmap(thumb))
            Assert.Equal(new Size(200, 50), bitmap.Size);
        File.WriteAllText(thumb, "kept"); // a second call must not draw it again
        Assert.Equal(thumb, _service.GetOrCreateThumbnail(image, 200, 150));
        Assert.Equal("kept", File.ReadAllText(thumb));
        Assert.Equal(string.Empty, _service.GetOrCreateThumbnail(Path.Combine(_folder, "missing.png")));
    }

    [Fact]
    public async Task SavedSets_LoadBackWithLostThumbnailsRemade_AndListNewestFirst()
    {
        var image = TestFiles.WritePng(Path.Combine(_folder, "page.png"), 40, 30, Color.Orange);
        var set = await _service.CreateSetFromImagesAsync("", new[] { image });
        var file = Path.Combine(_folder, "set.json");
        await _service.SaveSetAsync(set, file);
        File.Delete(set.Items[0].ThumbnailPath);
        foreach (var days in new[] { 2, 0, 3, 1 }) // saved in an order unrelated to their age
        {
            var empty = _service.CreateEmptySet($"{days} days old");
            empty.CreatedAt = DateTime.Now.AddDays(-days);
            await _service.SaveSetAsync(empty);
        }

        var loaded = await _service.LoadSetAsync(file);

        Assert.NotNull(loaded);
        Assert.Equal((set.Id, "新規セット", image), (loaded.Id, loaded.Name, loaded.Items[0].ImagePath));
        Assert.True(File.Exists(loaded.Items[0].ThumbnailPath));
        Assert.Null(await _service.LoadSetAsync(Path.Combine(_folder, "none.json")));
        Assert.Equal(new[] { "0 days old", "1 days old", "2 days old", "3 days old" }, _service.GetSavedSets().Select(s => s.Name));
    }
}
