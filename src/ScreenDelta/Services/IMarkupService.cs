/*
 * Renders a markup document over a base image, given as Bitmap or path, or saves that render to a
 * file.
 */
using System.Drawing;
using ScreenDelta.Models;

namespace ScreenDelta.Services
{
    public interface IMarkupService
    {
        Bitmap RenderMarkup(Bitmap baseImage, MarkupDocument document);
        Bitmap RenderMarkup(string baseImagePath, MarkupDocument document);
        void SaveRenderedMarkup(string baseImagePath, MarkupDocument document, string destinationPath);
    }
}
