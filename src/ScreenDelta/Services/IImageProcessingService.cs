using System.Drawing;
using System.Windows.Media.Imaging;
using ScreenDelta.Models;

namespace ScreenDelta.Services
{
    /// <summary>
    /// Serwis przetwarzania obrazów dla porównania i overlay.
    /// </summary>
    public interface IImageProcessingService
    {
        /// <summary>
        /// Load Bitmap from file.
        /// </summary>
        Bitmap LoadBitmap(string filePath);

        /// <summary>
        /// Load BitmapSource from file.
        /// </summary>
        BitmapSource LoadBitmapSource(string filePath);

        /// <summary>
        /// Create Side by Side composite.
        /// </summary>
        Bitmap CreateSideBySide(Bitmap imgA, Bitmap imgB, bool vertical = false, double scaleB = 1.0);

        /// <summary>
        /// Create Opacity Overlay composite (imgA + imgB with opacity).
        /// </summary>
        Bitmap CreateOpacityOverlay(Bitmap imgA, Bitmap imgB, int offsetX, int offsetY, double opacity, double scaleB = 1.0);

        /// <summary>
        /// Create Color Overlay composite.
        /// </summary>
        Bitmap CreateColorOverlay(Bitmap imgA, Bitmap imgB, int offsetX, int offsetY, double scaleB = 1.0);

        /// <summary>
        /// Create Difference composite with threshold and offset applied.
        /// </summary>
        Bitmap CreateDifference(Bitmap imgA, Bitmap imgB, int offsetX, int offsetY, byte threshold = 15, double scaleB = 1.0);

        /// <summary>
        /// Auto align imgB to imgA.
        /// </summary>
        AlignmentResult AutoAlign(Bitmap imgA, Bitmap imgB);

        /// <summary>
        /// Apply transparency to image based on options.
        /// </summary>
        Bitmap ApplyTransparency(Bitmap source, TransparencyOptions options);

        /// <summary>
        /// Resize image to given width and height.
        /// </summary>
        Bitmap Resize(Bitmap source, int width, int height);

        /// <summary>
        /// Crop image based on region rect.
        /// </summary>
        Bitmap Crop(Bitmap source, Rectangle region);
    }
}
