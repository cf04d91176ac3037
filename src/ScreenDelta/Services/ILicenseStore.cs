/*
 * Loads and saves license data, the persistence side of licensing.
 */
namespace ScreenDelta.Services
{
    public interface ILicenseStore
    {
        LicenseData Load();
        void Save(LicenseData data);
    }
}
