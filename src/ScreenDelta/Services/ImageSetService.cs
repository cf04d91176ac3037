/*
 * Builds and edits image sets in memory, makes cached PNG thumbnails for their images, and saves
 * and loads sets as JSON files. Creating a set from files or adding an image runs thumbnail
 * generation on a thread-pool task and gives each item a 1-based Order. Removing and reordering
 * renumber every item, so Order stays equal to list position plus one. Thumbnails and set files
 * live in two folders under the app data directory, and the constructor creates both. Loading a
 * single set repairs thumbnail paths that no longer exist, while listing all saved sets does not.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.Json;
using ScreenDelta.Lib;
using ScreenDelta.Models;

namespace ScreenDelta.Services;

public class ImageSetService : IImageSetService
{
    private readonly ISettingsService _settingsService;
    private readonly string _setsFolder;
    private readonly string _thumbsFolder;

    public ImageSetService(ISettingsService settingsService)
    {
        _settingsService = settingsService;
        // セット定義（sets）とサムネイル（set_thumbs）は、どちらもアプリのデータフォルダー配下に置く。
        _setsFolder = Path.Combine(AppPaths.DataDirectory, "sets");
        _thumbsFolder = Path.Combine(AppPaths.DataDirectory, "set_thumbs");

        // CreateDirectory does nothing when the folder already exists, so constructing the service
        // more than once is harmless.
        Directory.CreateDirectory(_setsFolder);
        Directory.CreateDirectory(_thumbsFolder);
    }

    /// <summary>
    /// A null, empty or whitespace name is replaced by a fixed default name, and the set starts
    /// with no items.
    /// </summary>
    public ImageSet CreateEmptySet(string name, ImageSetSourceType sourceType = ImageSetSourceType.Capture)
    {
        return new ImageSet
        {
            Name = string.IsNullOrWhiteSpace(name) ? "新規セット" : name,
            SourceType = sourceType
        };
    }

    public async Task<ImageSet> CreateSetFromImagesAsync(string name, IEnumerable<string> imagePaths)
    {
        // Paths that do not exist are skipped without error, and index only advances for added
        // items, so Order stays contiguous. For three paths where the second is missing, the items
        // get Order 1 and 2 and the titles Page 01 and Page 02.
        var newSet = CreateEmptySet(name, ImageSetSourceType.ImportedImages);
        int index = 1;
        foreach (var path in imagePaths)
        {
            if (!File.Exists(path)) continue;

            // サムネイルをバックグラウンドで生成
            string thumbPath = await Task.Run(() => GetOrCreateThumbnail(path, 200, 150));

            // ImagePath is stored as an absolute path, so the saved set does not depend on the
            // working directory. CaptureDate comes from the file's creation time, not the import
            // time.
            var item = new ImageSetItem
            {
                Order = index,
                Title = $"Page {index:D2}",
                ImagePath = Path.GetFullPath(path),
                ThumbnailPath = thumbPath,
                CaptureDate = File.GetCreationTime(path)
            };
            newSet.Items.Add(item);
            index++;
        }
        return newSet;
    }

    /// <summary>
    /// Order is the current count plus one, which matches the numbering kept by RemoveItem and
    /// ReorderItems. The file is not checked here, so for a missing file GetOrCreateThumbnail
    /// returns an empty thumbnail path. A null title falls back to Page NN, so the fourth item
    /// becomes Page 04.
    /// </summary>
    public async Task<ImageSetItem> AddImageToSetAsync(ImageSet set, string imagePath, string? presetId = null, string? title = null)
    {
        int nextOrder = set.Items.Count + 1;
        string thumbPath = await Task.Run(() => GetOrCreateThumbnail(imagePath, 200, 150));

        var item = new ImageSetItem
        {
            Order = nextOrder,
            Title = title ?? $"Page {nextOrder:D2}",
            ImagePath = Path.GetFullPath(imagePath),
            ThumbnailPath = thumbPath,
            CapturePresetId = presetId,
            CaptureDate = DateTime.Now
        };

        set.Items.Add(item);
        return item;
    }

    public void RemoveItem(ImageSet set, ImageSetItem item)
    {
        // Remove leaves the list unchanged if the item is not in it. The loop then renumbers all
        // remaining items from 1, so no gap is left.
        set.Items.Remove(item);
        // 並び順の再付番
        for (int i = 0; i < set.Items.Count; i++)
        {
            set.Items[i].Order = i + 1;
        }
    }

    public void ReorderItems(ImageSet set, int oldIndex, int newIndex)
    {
        // Any index outside 0..Count-1 makes the call a silent no-op, so an empty set is never
        // changed.
        if (oldIndex < 0 || oldIndex >= set.Items.Count || newIndex < 0 || newIndex >= set.Items.Count)
            return;

        var item = set.Items[oldIndex];
        set.Items.RemoveAt(oldIndex);
        // newIndex refers to the list after the removal. Moving index 0 to 2 in A, B, C gives B,
        // C, A, and Order is then rewritten to 1, 2, 3.
        set.Items.Insert(newIndex, item);
        
        for (int i = 0; i < set.Items.Count; i++)
        {
            set.Items[i].Order = i + 1;
        }
    }

    /// <summary>
    /// Returns an empty string for a missing image, or a matching cached thumbnail if one exists.
    /// If decoding or saving fails, it returns the source image path itself.
    /// </summary>
    public string GetOrCreateThumbnail(string imagePath, int maxWidth = 200, int maxHeight = 150)
    {
        if (!File.Exists(imagePath)) return string.Empty;

        // ハッシュ名の生成
        string hash = Math.Abs((imagePath + File.GetLastWriteTimeUtc(imagePath).Ticks.ToString()).GetHashCode()).ToString("X");
        // The name mixes the path with the last-write time, so editing the image yields a new name
        // and a fresh thumbnail. Any PNG already written under the same name is reused.
        string thumbPath = Path.Combine(_thumbsFolder, $"thumb_{hash}.png");

        if (File.Exists(thumbPath)) return thumbPath;

        try
        {
            // FileShare.ReadWrite lets the image be opened even while another process has it open
            // for writing.
            using var fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var img = System.Drawing.Image.FromStream(fs);

            double ratioX = (double)maxWidth / img.Width;
            double ratioY = (double)maxHeight / img.Height;
            // Taking the smaller ratio fits the whole image inside the box and keeps its aspect
            // ratio. For 1920x1080 into 200x150 the ratios are 0.104 and 0.139, so 0.104 is used
            // and the thumbnail is 200x112. Images smaller than the box are scaled up.
            double ratio = Math.Min(ratioX, ratioY);

            int newWidth = Math.Max(1, (int)(img.Width * ratio));
            // Math.Max keeps each side at least 1 pixel, since an extreme aspect ratio can
            // truncate one side to 0.
            int newHeight = Math.Max(1, (int)(img.Height * ratio));

            using var thumb = new Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(thumb))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                // Clearing to transparent on a 32-bit ARGB bitmap keeps transparent source pixels
                // transparent in the PNG.
                g.Clear(Color.Transparent);
                g.DrawImage(img, new Rectangle(0, 0, newWidth, newHeight), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
            }

            thumb.Save(thumbPath, ImageFormat.Png);
            return thumbPath;
        }
        catch
        {
            // On any failure nothing is cached, so the next call tries to generate the thumbnail
            // again.
            return imagePath;
        }
    }

    public async Task SaveSetAsync(ImageSet set, string? customFilePath = null)
    {
        // Without a custom path, the file is named after the set Id inside the sets folder, which
        // is where GetSavedSets looks.
        string filePath = customFilePath ?? Path.Combine(_setsFolder, $"{set.Id}.json");
        var options = new JsonSerializerOptions { WriteIndented = true };
        string json = JsonSerializer.Serialize(set, options);
        
        // アトミック保存
        string tmp = filePath + ".tmp";
        await File.WriteAllTextAsync(tmp, json);
        // The JSON is written in full to a .tmp file and then moved over the target with
        // overwrite, so an interrupted write does not leave a truncated set file in place.
        File.Move(tmp, filePath, true);
    }

    public async Task<ImageSet?> LoadSetAsync(string filePath)
    {
        // Returns null for a missing file and, through the catch, for unreadable or invalid JSON.
        if (!File.Exists(filePath)) return null;
        try
        {
            string json = await File.ReadAllTextAsync(filePath);
            var set = JsonSerializer.Deserialize<ImageSet>(json);
            if (set != null)
            {
                // サムネイルパスが破損・削除されている場合の再生成
                foreach (var item in set.Items)
                {
                    if (string.IsNullOrEmpty(item.ThumbnailPath) || !File.Exists(item.ThumbnailPath))
                    {
                        // Repaired paths are only set in memory; the set file is not rewritten
                        // here.
                        item.ThumbnailPath = GetOrCreateThumbnail(item.ImagePath);
                    }
                }
            }
            return set;
        }
        catch { return null; }
    }

    public List<ImageSet> GetSavedSets()
    {
        var list = new List<ImageSet>();
        if (!Directory.Exists(_setsFolder)) return list;

        // A file that fails to read or parse is skipped silently, so one bad file does not hide
        // the others.
        foreach (var file in Directory.GetFiles(_setsFolder, "*.json"))
        {
            try
            {
                string json = File.ReadAllText(file);
                var set = JsonSerializer.Deserialize<ImageSet>(json);
                if (set != null) list.Add(set);
            }
            catch { }
        }
        
        // 作成日順でソート
        list.Sort((a, b) => b.CreatedAt.CompareTo(a.CreatedAt));
        // The comparer compares b to a, so the list is ordered newest CreatedAt first.
        return list;
    }
}
