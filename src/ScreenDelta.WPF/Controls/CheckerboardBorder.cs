/*
 * A Border whose default Background is a shared, tiling checkerboard brush, so its content is
 * drawn over a light checker pattern unless a Background is set explicitly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ScreenDelta.Controls;

public class CheckerboardBorder : Border
{
    static CheckerboardBorder()
    {
        BackgroundProperty.OverrideMetadata(typeof(CheckerboardBorder),
            new FrameworkPropertyMetadata(CreateCheckerBrush()));
    }

    private static DrawingBrush CreateCheckerBrush()
    {
        var brush = new DrawingBrush
        {
            TileMode = TileMode.Tile,
            Viewport = new Rect(0, 0, 16, 16),
            ViewportUnits = BrushMappingMode.Absolute
        };

        var group = new DrawingGroup();
        // Each 16x16 tile is white, with light-gray 8x8 squares at the top-left and bottom-right,
        // which makes a checker of 8-pixel cells.
        group.Children.Add(new GeometryDrawing(Brushes.White, null, new RectangleGeometry(new Rect(0, 0, 16, 16))));
        group.Children.Add(new GeometryDrawing(
            new SolidColorBrush(Color.FromRgb(0xDC, 0xDC, 0xDC)), null,
            new RectangleGeometry(new Rect(0, 0, 8, 8))));
        group.Children.Add(new GeometryDrawing(
            new SolidColorBrush(Color.FromRgb(0xDC, 0xDC, 0xDC)), null,
            new RectangleGeometry(new Rect(8, 8, 8, 8))));

        brush.Drawing = group;
        // Frozen because this single instance is the metadata default for every CheckerboardBorder
        // and must be shareable across threads.
        brush.Freeze();
        return brush;
    }
}
