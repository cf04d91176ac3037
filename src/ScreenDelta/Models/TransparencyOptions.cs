namespace ScreenDelta.Models;

public class TransparencyOptions
{
}
