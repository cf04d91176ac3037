using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ScreenDelta.Lib;

namespace ScreenDelta.Services;

/// <summary>
/// Packaged builds are always store-licensed. Otherwise a valid stored key means Licensed, and
/// without one a trial runs for TrialDays and then becomes Free.
/// </summary>
public sealed class LicenseService : ILicenseService
{
    public const int TrialDays = 14;

    /// <summary>Salt fixed at key-issuance time: user-entered key text is prefixed with it before hashing (never raw keys in source).</summary>
    private const string KeySalt = "ScreenDelta.License.v1:";

    // SHA-256("ScreenDelta.License.v1:" + normalized key) values, as produced by ComputeKeyHash.
    // Only the hash of an issued key is listed here -- the plaintext key must never be committed.
    private static readonly string[] AcceptedKeyHashes = new[]
    {
        "f44ecbd38919250e710d150553b5a8ef03d650d7bfdb917a0a71092ebf6cded3",
    };

    private readonly ILicenseStore _store;
    private readonly Func<DateTime> _utcNow;
    private readonly bool _isPackaged;
    private readonly string[] _acceptedKeyHashes;

    public LicenseService(
        ILicenseStore store,
        Func<DateTime>? utcNow = null,
        bool? isPackaged = null,
        IEnumerable<string>? additionalKeyHashes = null)
    {
        _store = store;
        _utcNow = utcNow ?? (() => DateTime.UtcNow);
        _isPackaged = isPackaged ?? AppPaths.IsPackaged;
        // Extra hashes are appended to the built-in list and never replace it.
        _acceptedKeyHashes = AcceptedKeyHashes.Concat(additionalKeyHashes ?? Array.Empty<string>()).ToArray();
    }

    public static LicenseService CreateDefault() => new(new LicenseStore());

    public LicenseStatus GetStatus()
    {
        if (_isPackaged)
        {
            return new LicenseStatus(LicenseState.StoreLicensed, 0);
        }

        var data = _store.Load();
        if (IsValidKey(data.LicenseKey))
        {
            return new LicenseStatus(LicenseState.Licensed, 0);
        }

        var now = _utcNow();
        var persistChange = false;
        // Baseline is the later of now and the last time seen, so setting the clock back does not
        // lengthen the trial.
        var baseline = data.LastSeenUtc is { } seen && seen > now ? seen : now;

        // A missing start, or one later than baseline, is reset to baseline, so the start never
        // lies ahead of the time used to measure elapsed.
        if (data.TrialStartedUtc is null || data.TrialStartedUtc.Value > baseline)
        {
            data.TrialStartedUtc = baseline;
            persistChange = true;
        }

        if (data.LastSeenUtc is null || baseline > data.LastSeenUtc.Value)
        {
            data.LastSeenUtc = baseline;
            persistChange = true;
        }

        if (persistChange)
        {
            _store.Save(data);
        }

        // TrialStartedUtc is non-null here because the block above fills it in.
        var elapsed = baseline - data.TrialStartedUtc!.Value;
        if (elapsed >= TimeSpan.FromDays(TrialDays))
        {
            return new LicenseStatus(LicenseState.Free, 0);
        }

        // A partial day counts as a whole day. For example, 2.5 days elapsed leaves 11.5, which
        // becomes 12. The clamp keeps the value between 1 and TrialDays while the trial lasts.
        var daysRemaining = (int)Math.Ceiling(TrialDays - Math.Max(0.0, elapsed.TotalDays));
        return new LicenseStatus(LicenseState.Trial, Math.Clamp(daysRemaining, 1, TrialDays));
    }

    public bool TryActivate(string key, out string message)
    {
        if (_isPackaged)
        {
            message = "Microsoft Store 版ではライセンスキーの登録は不要です。";
            return true;
        }

        if (string.IsNullOrWhiteSpace(key))
        {
            message = "ライセンスキーを入力してください。";
            return false;
        }

        if (!IsValidKey(key))
        {
            message = "ライセンスキーが正しくありません。購入時に届いたキーをそのまま入力してください（大文字・小文字、ハイフンの有無は問いません）。";
            return false;
        }

        var data = _store.Load();
        // The normalized form is stored, so re-checking it after a reload produces the same hash.
        data.LicenseKey = NormalizeKey(key);
        _store.Save(data);

        // Trial-reset guard: never trust the write blindly.
        // LicenseStore.Save() is best-effort and can silently fail (full disk, locked file, denied write),
        // which -- if we answered purely from IsValidKey(key) on the in-memory copy -- would tell the customer
        // "activated" while the next launch reads back TrialStartedUtc: null/LicenseKey: null and resets the
        // 14-day trial. Re-read what was actually persisted and only answer "success" when IsValidKey agrees.
        if (!IsValidKey(_store.Load().LicenseKey))
        {
            message = "ライセンス情報を保存できませんでした。ディスクの空き容量や権限を確認してください。";
            return false;
        }

        message = "ライセンスキーを登録しました。ご購入ありがとうございます。ScreenDelta Pro の全機能をご利用いただけます。";
        return true;
    }

    /// <summary>Trim, unify unicode full-width/half-width forms to ASCII, strip grouping separators and non-alphanumerics, then uppercase.</summary>
    public static string NormalizeKey(string key)
    {
        var sb = new StringBuilder(key.Length);
        // FormKC folds full-width letters and digits to ASCII. Every other character, including
        // hyphens and spaces, is then dropped. For example, "abcd-1234" becomes "ABCD1234".
        var normalized = key.Normalize(NormalizationForm.FormKC);
        foreach (var c in normalized)
        {
            if (char.IsAsciiLetterOrDigit(c))
            {
                sb.Append(char.ToUpperInvariant(c));
            }
        }

        return sb.ToString();
    }

    public static string ComputeKeyHash(string key)
    {
        // The salt and normalization must match what was used when the listed hashes were
        // produced, or no key will match.
        var bytes = Encoding.UTF8.GetBytes(KeySalt + NormalizeKey(key));
        return Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
    }

    public bool IsValidKey(string? key)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return false;
        }

        // FixedTimeEquals takes the same time no matter where the bytes differ. Inputs of
        // different lengths compare false.
        var expectedHash = Encoding.ASCII.GetBytes(ComputeKeyHash(key));
        return _acceptedKeyHashes.Any(h =>
            CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(h), expectedHash));
    }
}
