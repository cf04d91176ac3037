using ScreenDelta.Models;
using ScreenDelta.Services;

namespace ScreenDelta.Tests;

public class PresetServiceTests
{
    private readonly string _file = Path.Combine(TestFiles.NewFolder(), "presets.json");

    [Fact]
    public void Presets_AddedUpdatedAndDeleted_AreFoundAgainAfterARestart()
    {
        var service = new PresetService(_file);
        service.Load();
        var first = new CapturePreset();
        var second = new CapturePreset();
        service.AddPreset(first);
        service.AddPreset(second);
        var replacement = new CapturePreset { Id = first.Id };

        service.UpdatePreset(replacement);
        service.UpdatePreset(new CapturePreset()); // unknown id: not added
        service.DeletePreset(second.Id);

        Assert.Same(replacement, service.GetPreset(first.Id));
        var restarted = new PresetService(_file);
        restarted.Load();
        Assert.Equal(new[] { first.Id }, restarted.Presets.Select(p => p.Id));
        Assert.Null(restarted.GetPreset(second.Id));
    }

    [Fact]
    public void DamagedFile_GivesAnEmptyList()
    {
        File.WriteAllText(_file, "[{ not json");
        var service = new PresetService(_file);

        service.Load();

        Assert.Empty(service.Presets);
    }
}
