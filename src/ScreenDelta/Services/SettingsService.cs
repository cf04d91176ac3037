/*
 * Keeps the current AppSettings in memory and mirrors it to settings.json in the data folder. Call
 * Load before reading Settings to pick up the file. When the file is missing, Load leaves Settings
 * unchanged. A failed read or bad JSON resets Settings to defaults.
 */
using ScreenDelta.Lib;
using ScreenDelta.Models;
using System.IO;
using System.Text.Json;

namespace ScreenDelta.Services;

/// <summary>
/// アプリ設定（データフォルダーの settings.json）のサービス実装
/// </summary>
public class SettingsService : ISettingsService
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    private readonly string _settingsFilePath = Path.Combine(AppPaths.DataDirectory, "settings.json");

    public AppSettings Settings { get; private set; } = new();

    /// <summary>
    /// 設定をJSONファイルから読み込みます
    /// </summary>
    public void Load()
    {
        try
        {
            if (File.Exists(_settingsFilePath))
            {
                // A file that holds only the JSON literal null deserializes to null, so the ??
                // supplies defaults instead.
                Settings = JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(_settingsFilePath), JsonOptions) ?? new AppSettings();
            }
        }
        catch (Exception)
        {
            // 読み込みエラー時は既定の設定で開始
            Settings = new AppSettings();
        }
    }

    /// <summary>
    /// 設定をJSONファイルに保存します
    /// </summary>
    public void Save()
    {
        try
        {
            Directory.CreateDirectory(AppPaths.DataDirectory);
            // Writing to a .tmp file first and then moving it over settings.json means a write
            // that fails partway leaves the old file whole. Errors are swallowed, so a failed save
            // gives the caller no sign.
            string tempPath = _settingsFilePath + ".tmp";
            File.WriteAllText(tempPath, JsonSerializer.Serialize(Settings, JsonOptions));
            File.Move(tempPath, _settingsFilePath, overwrite: true);
        }
        catch (Exception)
        {
            // 書き込みエラー時は無視
        }
    }

    /// <summary>
    /// 設定を置き換えて保存します
    /// </summary>
    public void Update(AppSettings newSettings)
    {
        // Settings is replaced in memory before saving, so the new values take effect even if Save
        // fails quietly.
        Settings = newSettings;
        Save();
    }
}
