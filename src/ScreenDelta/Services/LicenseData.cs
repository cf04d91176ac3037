/*
 * Holds the trial start, last-seen time and license key that LicenseStore persists.
 */
namespace ScreenDelta.Services;

public sealed class LicenseData
{
    public DateTime? TrialStartedUtc { get; set; }

    public DateTime? LastSeenUtc { get; set; }

    public string? LicenseKey { get; set; }
}
