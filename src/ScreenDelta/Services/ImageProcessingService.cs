/*
 * Image loading and processing with GDI+ bitmaps. LoadBitmap reads an image file through a stream
 * and hands back an independent Bitmap copy. The example program uses that copy only to read the
 * width and height of a markup base image.
 */
using System.Drawing;
using System.Windows.Media.Imaging;
using ScreenDelta.Models;

namespace ScreenDelta.Services;

/// <summary>
/// 画像の読み込みと加工。
/// </summary>
public class ImageProcessingService : IImageProcessingService
{
    /// <summary>
    /// 画像ファイルを Bitmap に読み込む。読み込み後はファイルをロックしない。
    /// </summary>
    public Bitmap LoadBitmap(string filePath)
    {
        // FileShare.ReadWrite lets the open succeed even while another process holds the file open
        // for writing.
        using var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        using var img = Image.FromStream(fs);
        // Image.FromStream needs its stream for the image's whole life. Copying into a new Bitmap
        // lets both using blocks close the stream and the file without breaking the result. The
        // caller owns the returned Bitmap and must dispose it.
        return new Bitmap(img);
    }

    public BitmapSource LoadBitmapSource(string filePath) => throw new NotImplementedException();

    public Bitmap CreateSideBySide(Bitmap imgA, Bitmap imgB, bool vertical = false, double scaleB = 1.0) => throw new NotImplementedException();

    public Bitmap CreateOpacityOverlay(Bitmap imgA, Bitmap imgB, int offsetX, int offsetY, double opacity, double scaleB = 1.0) => throw new NotImplementedException();

    public Bitmap CreateColorOverlay(Bitmap imgA, Bitmap imgB, int offsetX, int offsetY, double scaleB = 1.0) => throw new NotImplementedException();

    public Bitmap CreateDifference(Bitmap imgA, Bitmap imgB, int offsetX, int offsetY, byte threshold = 15, double scaleB = 1.0) => throw new NotImplementedException();

    public AlignmentResult AutoAlign(Bitmap imgA, Bitmap imgB) => throw new NotImplementedException();

    public Bitmap ApplyTransparency(Bitmap source, TransparencyOptions options) => throw new NotImplementedException();

    public Bitmap Resize(Bitmap source, int width, int height) => throw new NotImplementedException();

    public Bitmap Crop(Bitmap source, Rectangle region) => throw new NotImplementedException();
}
