/*
 * One flat class carries every markup kind, and Type picks which fields apply. Fields that a kind
 * does not use keep their defaults. In the example program, the Arrow object sets only the Start
 * and End coordinates and its stroke, not X, Y, Width or Height.
 */
namespace ScreenDelta.Models;

public enum MarkupObjectType
{
    Rectangle,
    Arrow,
    Freehand,
    Text,
    NumberMarker,
    BlurMosaic
}

/// <summary>
/// マークアップの 1 要素。座標は元画像のピクセル単位、色は "#RRGGBB" / "#AARRGGBB"。
/// </summary>
public class MarkupObject
{
    public MarkupObjectType Type { get; set; }

    // Rectangle / Text / NumberMarker / BlurMosaic の位置と大きさ（NumberMarker は X, Y が中心）
    public double X { get; set; }
    public double Y { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }

    // Arrow の始点と終点
    public double StartX { get; set; }
    public double StartY { get; set; }
    public double EndX { get; set; }
    public double EndY { get; set; }

    // Freehand の軌跡
    public List<MarkupPoint> Points { get; set; } = new();

    public string? StrokeColor { get; set; }
    public double StrokeWidth { get; set; }
    public string? FillColor { get; set; }

    public string? Text { get; set; }
    public double FontSize { get; set; }
    public int Number { get; set; }
    public int BlurRadius { get; set; }
}

/// <summary>
/// MarkupPoint is a value type, so Freehand points are stored in Points by value and are not
/// shared.
/// </summary>
public record struct MarkupPoint(double X, double Y);
