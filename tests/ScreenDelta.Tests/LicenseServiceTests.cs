using ScreenDelta.Services;

namespace ScreenDelta.Tests;

public class LicenseServiceTests
{
    private static readonly DateTime Start = new(2026, 1, 1, 9, 0, 0, DateTimeKind.Utc);
    private static readonly string[] TestKeyHashes = { LicenseService.ComputeKeyHash("TEST-0000-KEY") };
    private readonly string _storeFile = Path.Combine(TestFiles.NewFolder(), "license.json");

    [Fact]
    public void Trial_RunsFourteenDaysFromFirstRun_AndASetBackClockDoesNotLengthenIt()
    {
        var now = Start;
        var service = new LicenseService(new LicenseStore(_storeFile, null), () => now, isPackaged: false);

        Assert.Equal(new LicenseStatus(LicenseState.Trial, 14), service.GetStatus());
        now = Start.AddDays(3.5);
        Assert.Equal(new LicenseStatus(LicenseState.Trial, 11), service.GetStatus());
        now = Start.AddDays(-30);
        Assert.Equal(new LicenseStatus(LicenseState.Trial, 11), service.GetStatus());
        now = Start.AddDays(14);
        Assert.Equal(new LicenseStatus(LicenseState.Free, 0), service.GetStatus());
    }

    [Fact]
    public void Activation_RefusesEmptyAndWrongKeys_AndAnAcceptedKeyStaysAcrossRestarts()
    {
        var service = new LicenseService(new LicenseStore(_storeFile, null), isPackaged: false, additionalKeyHashes: TestKeyHashes);

        Assert.False(service.TryActivate(" ", out var message));
        Assert.Equal("ライセンスキーを入力してください。", message);
        Assert.False(service.TryActivate("WRONG-KEY", out message));
        Assert.StartsWith("ライセンスキーが正しくありません。", message);
        Assert.Equal(LicenseState.Trial, service.GetStatus().State);

        Assert.True(service.TryActivate("test 0000 key", out message));
        Assert.StartsWith("ライセンスキーを登録しました。", message);
        var restarted = new LicenseService(new LicenseStore(_storeFile, null), isPackaged: false, additionalKeyHashes: TestKeyHashes);
        Assert.Equal(new LicenseStatus(LicenseState.Licensed, 0), restarted.GetStatus());
    }

    [Fact]
    public void Activation_AnswersFalse_WhenTheStoreCannotKeepTheKey()
    {
        File.WriteAllText(_storeFile, "{}"); // a file where the store wants a folder
        var service = new LicenseService(new LicenseStore(Path.Combine(_storeFile, "license.json"), null), isPackaged: false, additionalKeyHashes: TestKeyHashes);

        Assert.False(service.TryActivate("TEST-0000-KEY", out var message));
        Assert.StartsWith("ライセンス情報を保存できませんでした。", message);
        Assert.NotEqual(LicenseState.Licensed, service.GetStatus().State);
    }

    [Fact]
    public void Packaged_IsStoreLicensed_WithoutAKey()
    {
        var service = new LicenseService(new LicenseStore(_storeFile, null), isPackaged: true);

        Assert.Equal(new LicenseStatus(LicenseState.StoreLicensed, 0), service.GetStatus());
        Assert.True(service.TryActivate("", out _));
        Assert.False(File.Exists(_storeFile));
    }
}
