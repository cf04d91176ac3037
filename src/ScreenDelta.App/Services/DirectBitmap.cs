using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ScreenDelta.Services;

/// <summary>
/// Reads and writes the pixels of a bitmap through its locked 32bpp ARGB bits.
/// Dispose unlocks them, so the changes stand in the wrapped bitmap.
/// </summary>
public sealed class DirectBitmap : IDisposable
{
    private readonly Bitmap _bitmap;
    private readonly BitmapData _data;

    public DirectBitmap(Bitmap bitmap)
    {
        _bitmap = bitmap;
        _data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
    }

    public Color GetPixel(int x, int y) => Color.FromArgb(Marshal.ReadInt32(_data.Scan0, y * _data.Stride + x * 4));

    public void SetPixel(int x, int y, Color color) => Marshal.WriteInt32(_data.Scan0, y * _data.Stride + x * 4, color.ToArgb());

    public void Dispose() => _bitmap.UnlockBits(_data);
}
