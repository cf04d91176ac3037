/*
 * Finds the app's per-user data folder and checks once, at type initialization, whether the
 * process runs with a Windows package identity. Other services build their file paths on
 * DataDirectory.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace ScreenDelta.Lib;

/// <summary>
/// アプリのデータフォルダーと、パッケージ（Microsoft Store）版として動いているかどうか。
/// </summary>
public static class AppPaths
{
    private const int AppModelErrorNoPackage = 15700;

    /// <summary>LocalApplicationData 下のアプリ用フォルダー。</summary>
    public static string DataDirectory =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ScreenDelta");

    /// <summary>Windows がこのプロセスにパッケージ ID があると答えたときだけ true。</summary>
    public static bool IsPackaged { get; } = OperatingSystem.IsWindows() && HasPackageIdentity();

    /// <summary>
    /// The call passes a zero length and no buffer, so it asks only for the size of the package
    /// name. Any return other than AppModelErrorNoPackage counts as having an identity.
    /// </summary>
    private static bool HasPackageIdentity()
    {
        int length = 0;
        return GetCurrentPackageFullName(ref length, null) != AppModelErrorNoPackage;
    }

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder? packageFullName);
}
