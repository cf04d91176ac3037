namespace ScreenDelta.Services;

public class MonitorInfoModel
{
}
