/*
 * Persists license data twice: as a JSON file in the app data folder and as string values under a
 * key in the current user's registry hive. Load reads both copies and merges them field by field.
 * It takes the earliest trial start, the latest last-seen time, and the file's license key unless
 * that key is blank, in which case it uses the registry's. Save writes the file and then the
 * registry, and each side catches and logs its own failures. As a result, Save does not throw on
 * I/O or registry errors, and one failing store does not stop the other.
 */
using System.IO;
using System.Globalization;
using System.Text.Json;
using Microsoft.Win32;
using ScreenDelta.Lib;

namespace ScreenDelta.Services;

public sealed class LicenseStore : ILicenseStore
{
    private const string RegistryKeyPath = @"Software\Weldedex Works\ScreenDelta";
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };
    private readonly string _filePath;
    /// <summary>
    /// Null turns off registry reads and writes, leaving the file as the only store.
    /// </summary>
    private readonly string? _registryKeyPath;

    public LicenseStore(string? filePath = null, string? registryKeyPath = RegistryKeyPath)
    {
        // 既定の保存先はアプリのデータフォルダー配下の license.json。
        _filePath = filePath ?? Path.Combine(AppPaths.DataDirectory, "license.json");
        _registryKeyPath = registryKeyPath;
    }

    public LicenseData Load()
    {
        var fileData = LoadFromFile();
        var registryData = LoadFromRegistry();

        // Keeping the earliest trial start means that if one copy is lost or holds a later start,
        // the older value in the other copy still wins. When both copies are absent, every field
        // is null.
        return new LicenseData
        {
            TrialStartedUtc = Earliest(fileData?.TrialStartedUtc, registryData?.TrialStartedUtc),
            LastSeenUtc = Latest(fileData?.LastSeenUtc, registryData?.LastSeenUtc),
            LicenseKey = string.IsNullOrWhiteSpace(fileData?.LicenseKey) ? registryData?.LicenseKey : fileData.LicenseKey,
        };
    }

    public void Save(LicenseData data)
    {
        SaveToFile(data);
        SaveToRegistry(data);
    }

    private LicenseData? LoadFromFile()
    {
        try
        {
            // A missing file returns null without logging.
            if (!File.Exists(_filePath))
            {
                return null;
            }

            // JSON that deserializes to null, such as the literal null, also returns null. Parse
            // and I/O errors are logged and return null.
            return JsonSerializer.Deserialize<LicenseData>(File.ReadAllText(_filePath), JsonOptions);
        }
        catch (Exception ex)
        {
            AppLogger.Warn("ライセンス情報を読み込めませんでした: " + _filePath, ex);
            return null;
        }
    }

    private void SaveToFile(LicenseData data)
    {
        try
        {
            // GetDirectoryName is empty for a bare file name; in that case no folder is created
            // and the path is relative to the current directory.
            var directory = Path.GetDirectoryName(_filePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Writing to a .tmp file and then moving it over the target keeps the previous
            // license.json intact if the write fails.
            var tempPath = _filePath + ".tmp";
            File.WriteAllText(tempPath, JsonSerializer.Serialize(data, JsonOptions));
            File.Move(tempPath, _filePath, overwrite: true);
        }
        catch (Exception ex)
        {
            AppLogger.Warn("ライセンス情報を保存できませんでした: " + _filePath, ex);
        }
    }

    private LicenseData? LoadFromRegistry()
    {
        if (_registryKeyPath is null)
        {
            return null;
        }

        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(_registryKeyPath);
            if (key is null)
            {
                return null;
            }

            // Dates are stored under TrialStarted and LastSeen rather than the property names,
            // while the key uses its property name. A value that is missing or is not a string
            // reads as null.
            return new LicenseData
            {
                TrialStartedUtc = ParseDate(key.GetValue("TrialStarted") as string),
                LastSeenUtc = ParseDate(key.GetValue("LastSeen") as string),
                LicenseKey = key.GetValue(nameof(LicenseData.LicenseKey)) as string,
            };
        }
        catch (Exception ex)
        {
            AppLogger.Warn("ライセンス情報をレジストリから読み込めませんでした。", ex);
            return null;
        }
    }

    private void SaveToRegistry(LicenseData data)
    {
        if (_registryKeyPath is null)
        {
            return;
        }

        try
        {
            // CreateSubKey opens the key for writing and creates it if it does not exist.
            using var key = Registry.CurrentUser.CreateSubKey(_registryKeyPath);

            // Null dates and an empty key are skipped rather than deleted, so values already in
            // the registry stay in place and can still win in Load's merge.
            if (data.TrialStartedUtc is { } trialStarted)
            {
                key.SetValue("TrialStarted", FormatDate(trialStarted));
            }

            if (data.LastSeenUtc is { } lastSeen)
            {
                key.SetValue("LastSeen", FormatDate(lastSeen));
            }

            if (!string.IsNullOrEmpty(data.LicenseKey))
            {
                key.SetValue(nameof(LicenseData.LicenseKey), data.LicenseKey);
            }
        }
        catch (Exception ex)
        {
            AppLogger.Warn("ライセンス情報をレジストリに保存できませんでした。", ex);
        }
    }

    private static string FormatDate(DateTime value)
    {
        // The round-trip format o keeps full precision and a UTC marker, which ParseDate reads
        // back.
        return value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
    }

    private static DateTime? ParseDate(string? value)
    {
        // Null or unparseable text gives null. A string without an offset is taken as UTC, and the
        // result is adjusted to a UTC DateTime.
        return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var parsed)
            ? parsed
            : null;
    }

    /// <summary>
    /// A null argument counts as absent: two nulls give null, and equal values return a.
    /// </summary>
    private static DateTime? Earliest(DateTime? a, DateTime? b)
    {
        if (a is null)
        {
            return b;
        }

        return b is not null && b.Value < a.Value ? b : a;
    }

    /// <summary>
    /// Mirrors Earliest: returns the later non-null value, or a when the two are equal.
    /// </summary>
    private static DateTime? Latest(DateTime? a, DateTime? b)
    {
        if (a is null)
        {
            return b;
        }

        return b is not null && b.Value > a.Value ? b : a;
    }
}
