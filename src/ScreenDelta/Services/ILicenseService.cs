/*
 * Reports license status and tries key activation, always handing back a message.
 */
namespace ScreenDelta.Services
{
    public interface ILicenseService
    {
        LicenseStatus GetStatus();
        bool TryActivate(string key, out string message);
    }
}
