/*
 * Renders markup annotations onto a copy of a base image and can save the result as a PNG file.
 * The path-based overloads load the image through the image processing service and hand it to the
 * Bitmap overload, which copies it into a 32bpp ARGB canvas. Blur regions are applied to that
 * canvas in a first pass, using an OpenCV Gaussian blur with a pixel block mosaic as fallback. A
 * second pass draws the other shapes on top in list order. Colors come from hex strings, with a
 * default chosen per shape when a string is missing or unparseable.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using ScreenDelta.Models;

namespace ScreenDelta.Services;

public class MarkupService : IMarkupService
{
    private readonly IImageProcessingService _imageProcessingService;

    public MarkupService(IImageProcessingService imageProcessingService)
    {
        _imageProcessingService = imageProcessingService;
    }

    /// <summary>
    /// The loaded bitmap is disposed after rendering because the result is a separate copy; the
    /// caller owns the returned bitmap and must dispose it.
    /// </summary>
    public Bitmap RenderMarkup(string baseImagePath, MarkupDocument document)
    {
        using Bitmap baseBmp = _imageProcessingService.LoadBitmap(baseImagePath);
        return RenderMarkup(baseBmp, document);
    }

    /// <summary>
    /// A bare file name gives an empty directory, so nothing is created and the file is written
    /// relative to the current working directory. The output is PNG whatever extension the
    /// destination has.
    /// </summary>
    public void SaveRenderedMarkup(string baseImagePath, MarkupDocument document, string destinationPath)
    {
        using Bitmap result = RenderMarkup(baseImagePath, document);
        string? directory = Path.GetDirectoryName(destinationPath);
        if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        result.Save(destinationPath, ImageFormat.Png);
    }

    /// <summary>
    /// The base image is only read, never drawn on, and a new bitmap is returned on every path. The
    /// ARGB format lets translucent fills and shadows blend over the copied pixels.
    /// </summary>
    public Bitmap RenderMarkup(Bitmap baseImage, MarkupDocument document)
    {
        Bitmap output = new Bitmap(baseImage.Width, baseImage.Height, PixelFormat.Format32bppArgb);
        using (Graphics g = Graphics.FromImage(output))
        {
            g.DrawImage(baseImage, 0, 0, baseImage.Width, baseImage.Height);
        }

        // With no objects the result is still a fresh copy, so callers may dispose it
        // independently of the base image.
        if (document == null || document.Objects == null || document.Objects.Count == 0)
        {
            return output;
        }

        // Render Blur Mosaics first so annotations draw on top
        foreach (var obj in document.Objects)
        {
            if (obj.Type == MarkupObjectType.BlurMosaic)
            {
                ApplyBlurMosaic(output, obj);
            }
        }

        // This Graphics is opened only after the blur pass because ApplyBlurMosaic draws through
        // its own Graphics on the same bitmap; opening it earlier would let blurs cover
        // annotations.
        using (Graphics g = Graphics.FromImage(output))
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;

            foreach (var obj in document.Objects)
            {
                switch (obj.Type)
                {
                    case MarkupObjectType.Rectangle:
                        DrawRectangle(g, obj);
                        break;
                    case MarkupObjectType.Arrow:
                        DrawArrow(g, obj);
                        break;
                    case MarkupObjectType.Freehand:
                        DrawFreehand(g, obj);
                        break;
                    case MarkupObjectType.Text:
                        DrawText(g, obj);
                        break;
                    case MarkupObjectType.NumberMarker:
                        DrawNumberMarker(g, obj);
                        break;
                    case MarkupObjectType.BlurMosaic:
                        // Already applied above
                        break;
                }
            }
        }

        return output;
    }

    /// <summary>
    /// The region is clamped to the bitmap before blurring. For example, on an 800 pixel wide
    /// bitmap, X=750 and Width=100 give w = min(100, 50) = 50. Regions starting past the edge give
    /// a negative size and are skipped, as are regions one pixel or less across.
    /// </summary>
    private void ApplyBlurMosaic(Bitmap bitmap, MarkupObject obj)
    {
        int startX = Math.Max(0, (int)Math.Round(obj.X));
        int startY = Math.Max(0, (int)Math.Round(obj.Y));
        int w = Math.Min((int)Math.Round(obj.Width), bitmap.Width - startX);
        int h = Math.Min((int)Math.Round(obj.Height), bitmap.Height - startY);

        if (w <= 1 || h <= 1) return;

        // The roi Mat is a view into the converted copy, so the in-place blur affects only that
        // rectangle, which is then converted back and drawn at the same position. If OpenCV
        // throws, the fallback block size is max(4, BlurRadius/2), so radius 0 gives 4 and radius
        // 20 gives 10.
        try
        {
            using Mat fullMat = BitmapConverter.ToMat(bitmap);
            Rect roiRect = new Rect(startX, startY, w, h);
            using (Mat roi = new Mat(fullMat, roiRect))
            {
                int radius = obj.BlurRadius > 0 ? obj.BlurRadius : 15;
                // OpenCV requires an odd kernel size. Radius 15 gives 7*2+1 = 15, radius 10 gives
                // 11, and radius 1 gives max(3, 1) = 3.
                int kernelSize = Math.Max(3, (radius / 2) * 2 + 1);

                Cv2.GaussianBlur(roi, roi, new OpenCvSharp.Size(kernelSize, kernelSize), 0, 0, BorderTypes.Default);

                // Convert blurred region back to Bitmap and draw over the original
                using Bitmap blurredSlice = roi.ToBitmap();
                using Graphics g = Graphics.FromImage(bitmap);
                g.DrawImage(blurredSlice, startX, startY, w, h);
            }
        }
        catch
        {
            // Fallback to simple pixel block mosaic in case OpenCV fails
            ApplySimpleMosaic(bitmap, startX, startY, w, h, Math.Max(4, obj.BlurRadius / 2));
        }
    }

    /// <summary>
    /// Each block is filled with the color sampled at its center, and blocks at the right and
    /// bottom edges are clipped to the region. With w=10 and blockSize 4, the blocks are 4, 4 and 2
    /// wide, sampled at offsets 2, 6 and 9.
    /// </summary>
    private void ApplySimpleMosaic(Bitmap bitmap, int startX, int startY, int w, int h, int blockSize)
    {
        using var direct = new DirectBitmap(bitmap);
        for (int y = startY; y < startY + h; y += blockSize)
        {
            for (int x = startX; x < startX + w; x += blockSize)
            {
                int currentW = Math.Min(blockSize, (startX + w) - x);
                int currentH = Math.Min(blockSize, (startY + h) - y);
                Color c = direct.GetPixel(x + currentW / 2, y + currentH / 2);
                for (int dy = 0; dy < currentH; dy++)
                {
                    for (int dx = 0; dx < currentW; dx++)
                    {
                        direct.SetPixel(x + dx, y + dy, c);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The outline is drawn after the fill so it stays visible. The fill happens only when
    /// FillColor is set, and an unparseable fill color becomes Transparent.
    /// </summary>
    private void DrawRectangle(Graphics g, MarkupObject obj)
    {
        using var pen = new Pen(ParseColor(obj.StrokeColor, Color.Red), (float)obj.StrokeWidth);
        int x = (int)Math.Round(obj.X);
        int y = (int)Math.Round(obj.Y);
        int w = (int)Math.Round(obj.Width);
        int h = (int)Math.Round(obj.Height);

        if (!string.IsNullOrEmpty(obj.FillColor))
        {
            using var brush = new SolidBrush(ParseColor(obj.FillColor, Color.Transparent));
            g.FillRectangle(brush, x, y, w, h);
        }

        g.DrawRectangle(pen, x, y, w, h);
    }

    /// <summary>
    /// The head is a filled triangle whose two back corners lie headSize behind the tip at plus and
    /// minus 30 degrees from the line direction. The stroke width is floored at 1.
    /// </summary>
    private void DrawArrow(Graphics g, MarkupObject obj)
    {
        Color strokeBmpColor = ParseColor(obj.StrokeColor, Color.Red);
        float strokeW = (float)Math.Max(1, obj.StrokeWidth);
        using var pen = new Pen(strokeBmpColor, strokeW);

        float x1 = (float)obj.StartX;
        float y1 = (float)obj.StartY;
        float x2 = (float)obj.EndX;
        float y2 = (float)obj.EndY;

        float dx = x2 - x1;
        float dy = y2 - y1;
        float length = (float)Math.Sqrt(dx * dx + dy * dy);
        // Arrows shorter than 2 pixels are not drawn at all, neither line nor head.
        if (length < 2f) return;

        g.DrawLine(pen, x1, y1, x2, y2);

        // The head scales with the stroke but never drops below 10 pixels. A stroke of 4 gives 14,
        // and a stroke of 2 gives 10.
        float headSize = Math.Max(10f, strokeW * 3.5f);
        float angle = (float)Math.Atan2(dy, dx);
        float angleOffset = (float)(Math.PI / 6.0); // 30 degrees

        PointF p1 = new PointF(
            x2 - headSize * (float)Math.Cos(angle - angleOffset),
            y2 - headSize * (float)Math.Sin(angle - angleOffset)
        );
        PointF p2 = new PointF(
            x2 - headSize * (float)Math.Cos(angle + angleOffset),
            y2 - headSize * (float)Math.Sin(angle + angleOffset)
        );

        using var fillBrush = new SolidBrush(strokeBmpColor);
        g.FillPolygon(fillBrush, new PointF[] { new PointF(x2, y2), p1, p2 });
    }

    private void DrawFreehand(Graphics g, MarkupObject obj)
    {
        // DrawLines needs at least two points, so single-point or empty strokes are skipped. Round
        // caps and joins smooth the corners between the recorded points.
        if (obj.Points == null || obj.Points.Count < 2) return;
        using var pen = new Pen(ParseColor(obj.StrokeColor, Color.Red), (float)obj.StrokeWidth)
        {
            StartCap = LineCap.Round,
            EndCap = LineCap.Round,
            LineJoin = LineJoin.Round
        };

        PointF[] pts = new PointF[obj.Points.Count];
        for (int i = 0; i < obj.Points.Count; i++)
        {
            pts[i] = new PointF((float)obj.Points[i].X, (float)obj.Points[i].Y);
        }
        g.DrawLines(pen, pts);
    }

    /// <summary>
    /// X and Y are the top-left of the text, and the font size is floored at 9.
    /// </summary>
    private void DrawText(Graphics g, MarkupObject obj)
    {
        if (string.IsNullOrEmpty(obj.Text)) return;
        Color textColor = ParseColor(obj.StrokeColor, Color.Red);
        float fontSize = (float)Math.Max(9.0, obj.FontSize);

        using var font = new Font("Yu Gothic UI", fontSize, FontStyle.Bold);
        int x = (int)Math.Round(obj.X);
        int y = (int)Math.Round(obj.Y);

        // Measure text bounds to draw a slight background for legibility
        SizeF textSize = g.MeasureString(obj.Text, font);
        // A FillColor of "Transparent" in any letter case disables the background. A null, empty
        // or unparseable FillColor gives black at alpha 180. The box is padded 3 pixels
        // horizontally and 2 vertically around the measured text.
        if (!string.Equals(obj.FillColor, "Transparent", StringComparison.OrdinalIgnoreCase))
        {
            using var bgBrush = new SolidBrush(string.IsNullOrEmpty(obj.FillColor) ? Color.FromArgb(180, 0, 0, 0) : ParseColor(obj.FillColor, Color.FromArgb(180, 0, 0, 0)));
            g.FillRectangle(bgBrush, x - 3, y - 2, textSize.Width + 6, textSize.Height + 4);
        }

        using var textBrush = new SolidBrush(textColor);
        g.DrawString(obj.Text, font, textBrush, x, y);
    }

    /// <summary>
    /// Unlike rectangles and text, the marker is centered on X and Y. Radius = max(12,
    /// FontSize*0.9), so FontSize 20 gives radius 18 and diameter 36. The layers are drawn in this
    /// order: a shadow offset 2 pixels down-right, the fill, a white outline, then the number.
    /// </summary>
    private void DrawNumberMarker(Graphics g, MarkupObject obj)
    {
        Color markerColor = ParseColor(obj.StrokeColor, Color.FromArgb(230, 0, 0));
        float radius = (float)Math.Max(12.0, obj.FontSize * 0.9);
        float diameter = radius * 2f;
        float cx = (float)obj.X;
        float cy = (float)obj.Y;

        // Shadow
        using var shadowBrush = new SolidBrush(Color.FromArgb(90, 0, 0, 0));
        g.FillEllipse(shadowBrush, cx - radius + 2, cy - radius + 2, diameter, diameter);

        // Main Circle
        using var fillBrush = new SolidBrush(markerColor);
        g.FillEllipse(fillBrush, cx - radius, cy - radius, diameter, diameter);

        // White Outline
        using var borderPen = new Pen(Color.White, 2f);
        g.DrawEllipse(borderPen, cx - radius, cy - radius, diameter, diameter);

        // Number Text
        string numStr = obj.Number.ToString();
        // The font scales with the radius, and center alignment in the circle's bounding box keeps
        // the number centered at any size.
        float fontSize = (float)(radius * 0.95);
        using var font = new Font("Segoe UI", fontSize, FontStyle.Bold);
        using var textBrush = new SolidBrush(Color.White);

        // Center text in the circle
        using var format = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };
        RectangleF textRect = new RectangleF(cx - radius, cy - radius, diameter, diameter);
        g.DrawString(numStr, font, textBrush, textRect, format);
    }

    /// <summary>
    /// Accepts RRGGBB, which is made opaque, or AARRGGBB, with an optional leading '#' and
    /// surrounding whitespace. "#FF8000" gives (255, 255, 128, 0), and "80FF0000" gives red at
    /// alpha 128. Other lengths, or invalid hex digits that make Convert throw, return the
    /// fallback.
    /// </summary>
    private static Color ParseColor(string? hex, Color fallback)
    {
        if (string.IsNullOrWhiteSpace(hex)) return fallback;
        try
        {
            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 6)
            {
                int r = Convert.ToInt32(hex.Substring(0, 2), 16);
                int g = Convert.ToInt32(hex.Substring(2, 2), 16);
                int b = Convert.ToInt32(hex.Substring(4, 2), 16);
                return Color.FromArgb(255, r, g, b);
            }
            if (hex.Length == 8)
            {
                int a = Convert.ToInt32(hex.Substring(0, 2), 16);
                int r = Convert.ToInt32(hex.Substring(2, 2), 16);
                int g = Convert.ToInt32(hex.Substring(4, 2), 16);
                int b = Convert.ToInt32(hex.Substring(6, 2), 16);
                return Color.FromArgb(a, r, g, b);
            }
        }
        catch { /* ignore */ }
        return fallback;
    }
}
