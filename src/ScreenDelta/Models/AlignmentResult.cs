namespace ScreenDelta.Models;

public class AlignmentResult
{
}
