namespace ScreenDelta.Models;

public class HotkeyBinding
{
}
