namespace ScreenDelta.Models;

public class ComparisonPageItem
{
}
