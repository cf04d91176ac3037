namespace ScreenDelta.Models;

public class CaptureHistoryItem
{
}
