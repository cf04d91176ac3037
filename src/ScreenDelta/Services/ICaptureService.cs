using System.Drawing;
using System.Windows.Media.Imaging;

namespace ScreenDelta.Services
{
    /// <summary>
    /// Interface dla serwisu capture.
    /// </summary>
    public interface ICaptureService
    {
        /// <summary>
        /// Pobiera listę dostępnych monitorów.
        /// </summary>
        IReadOnlyList<MonitorInfoModel> GetMonitors();

        /// <summary>
        /// Capture fullscreen - wszystkich monitorów lub wybranego.
        /// </summary>
        Bitmap CaptureFullScreen(string? monitorDeviceName = null);

        /// <summary>
        /// Capture aktywnego okna.
        /// </summary>
        Bitmap CaptureActiveWindow(out string windowTitle);

        /// <summary>
        /// Capture regionu o podanych fizycznych granicach.
        /// </summary>
        Bitmap CaptureRegion(Rectangle physicalBounds);

        /// <summary>
        /// Konwertuje Bitmap na BitmapSource dla WPF.
        /// </summary>
        BitmapSource ToBitmapSource(Bitmap bitmap);

        /// <summary>
        /// Zapisuje Bitmap pod automatycznie generowaną nazwą.
        /// </summary>
        string SaveBitmap(Bitmap bitmap, string saveDirectory, string prefix = "capture");
    }
}
