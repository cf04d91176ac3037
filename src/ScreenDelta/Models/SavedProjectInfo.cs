namespace ScreenDelta.Models;

public class SavedProjectInfo
{
}
