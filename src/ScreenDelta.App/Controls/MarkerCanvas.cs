/*
 * Defines two immutable event-argument types: one carries a marker's number and its X/Y position
 * when the marker is created, and the other carries a drag offset as X and Y deltas.
 */
using System.Windows;
using System.Windows.Controls;
using ScreenDelta.Models;
using ScreenDelta.ViewModels;

namespace ScreenDelta.Controls;

public class MarkerCreatedEventArgs : EventArgs
{
    public int Number { get; }
    public double X { get; }
    public double Y { get; }

    public MarkerCreatedEventArgs(int number, double x, double y)
    {
        Number = number;
        X = x;
        Y = y;
    }
}

public class CanvasDragEventArgs : EventArgs
{
    public double DeltaX { get; }
    public double DeltaY { get; }

    public CanvasDragEventArgs(double deltaX, double deltaY)
    {
        DeltaX = deltaX;
        DeltaY = deltaY;
    }
}
