/*
 * Declares a disposable tray icon that forwards open, capture-mode and exit requests to the
 * supplied callbacks and can show balloon tips.
 */
namespace ScreenDelta.Services;

public interface ITrayIconService : IDisposable
{
    void Initialize(Action onOpenRequested, Action onCaptureRegionRequested,
        Action onCaptureActiveWindowRequested, Action onCaptureFullScreenRequested,
        Action onCaptureLastRegionRequested, Action onExitRequested);
    void SetVisible(bool visible);
    void ShowBalloonTip(string title, string text, int timeoutMs = 3000);
}
