namespace ScreenDelta.Models;

public class PdfExportSettings
{
}
