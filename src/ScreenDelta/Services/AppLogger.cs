/*
 * Appends a WARN entry, holding a timestamp, the message and the full exception text, to app.log
 * in the data folder.
 */
using ScreenDelta.Lib;

namespace ScreenDelta.Services;

/// <summary>
/// 警告をデータフォルダーの app.log に追記する。ログが書けなくても処理は止めない。
/// </summary>
public static class AppLogger
{
    private static readonly object LogLock = new();

    public static void Warn(string message, Exception ex)
    {
        try
        {
            // The lock keeps appends from different threads of this process from interleaving. Any
            // failure inside the try, including creating the folder, is swallowed, so Warn does
            // not throw to its caller.
            lock (LogLock)
            {
                Directory.CreateDirectory(AppPaths.DataDirectory);
                File.AppendAllText(Path.Combine(AppPaths.DataDirectory, "app.log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} WARN {message}{Environment.NewLine}{ex}{Environment.NewLine}");
            }
        }
        catch (Exception)
        {
            // ログの書き込みエラーは無視
        }
    }
}
