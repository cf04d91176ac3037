/*
 * Keeps capture presets in an in-memory list that is mirrored to a JSON file, by default
 * presets.json in the app data directory or a path given to the constructor. Load must be called
 * to fill the list. An add, a matching update or a delete that removes something writes the whole
 * list back through Save. File errors in both directions are swallowed, so the list in memory can
 * differ from the file on disk.
 */
using ScreenDelta.Models;
using System.IO;
using System.Text.Json;

namespace ScreenDelta.Services;

/// <summary>
/// キャプチャ設定のプリセット管理機能のサービス実装
/// </summary>
public class PresetService : IPresetService
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    private readonly string _presetsFilePath;
    private readonly List<CapturePreset> _presets = new();

    /// <summary>
    /// A read-only view over the live list, so it shows later changes but callers cannot modify it.
    /// </summary>
    public IReadOnlyList<CapturePreset> Presets => _presets.AsReadOnly();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="customFilePath">カスタム保存パス（テスト用）</param>
    public PresetService(string? customFilePath = null)
    {
        if (!string.IsNullOrWhiteSpace(customFilePath))
        {
            _presetsFilePath = customFilePath;
        }
        else
        {
            _presetsFilePath = Path.Combine(ScreenDelta.Lib.AppPaths.DataDirectory, "presets.json");
        }
    }

    /// <summary>
    /// プリセットをJSONファイルから読み込みます
    /// </summary>
    public void Load()
    {
        try
        {
            // Cleared first, so a missing, unreadable or malformed file leaves the list empty
            // rather than keeping its earlier contents.
            _presets.Clear();
            if (File.Exists(_presetsFilePath))
            {
                string json = File.ReadAllText(_presetsFilePath);
                var loaded = JsonSerializer.Deserialize<List<CapturePreset>>(json, JsonOptions);
                if (loaded != null)
                {
                    _presets.AddRange(loaded);
                }
            }
        }
        catch (Exception)
        {
            // 読み込みエラー時は空リストで開始
        }
    }

    /// <summary>
    /// プリセットをJSONファイルに保存します
    /// </summary>
    public void Save()
    {
        try
        {
            var directoryPath = Path.GetDirectoryName(_presetsFilePath);
            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // Writing to a .tmp file and then moving it over the target means an interrupted write
            // leaves the previous file in place.
            string tempPath = _presetsFilePath + ".tmp";
            string json = JsonSerializer.Serialize(_presets, JsonOptions);
            File.WriteAllText(tempPath, json);
            File.Move(tempPath, _presetsFilePath, overwrite: true);
        }
        catch (Exception)
        {
            // 書き込みエラー時は無視
        }
    }

    /// <summary>
    /// プリセットを追加します
    /// </summary>
    /// <param name="preset">追加するプリセット</param>
    public void AddPreset(CapturePreset preset)
    {
        // Appends without checking Id; GetPreset and UpdatePreset act only on the first entry with
        // a given Id.
        _presets.Add(preset);
        Save();
    }

    /// <summary>
    /// プリセットを更新します
    /// </summary>
    /// <param name="preset">更新するプリセット</param>
    public void UpdatePreset(CapturePreset preset)
    {
        int index = _presets.FindIndex(p => p.Id == preset.Id);
        // An unknown Id changes nothing and skips the save.
        if (index >= 0)
        {
            _presets[index] = preset;
            Save();
        }
    }

    /// <summary>
    /// プリセットを削除します
    /// </summary>
    /// <param name="presetId">プリセットID</param>
    public void DeletePreset(string presetId)
    {
        // Removes every entry with this Id, and saves only when at least one entry was removed.
        int removed = _presets.RemoveAll(p => p.Id == presetId);
        if (removed > 0)
        {
            Save();
        }
    }

    /// <summary>
    /// 指定したIDのプリセットを取得します
    /// </summary>
    /// <param name="presetId">プリセットID</param>
    /// <returns>見つかったプリセット。見つからない場合はnull</returns>
    public CapturePreset? GetPreset(string presetId)
    {
        return _presets.FirstOrDefault(p => p.Id == presetId);
    }
}
