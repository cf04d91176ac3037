/*
 * Copies an image or a file path to the clipboard, each reporting success.
 */
using System.Windows.Media.Imaging;

namespace ScreenDelta.Services
{
    public interface IClipboardService
    {
        bool CopyImage(BitmapSource bitmap);
        bool CopyFile(string filePath);
    }
}
