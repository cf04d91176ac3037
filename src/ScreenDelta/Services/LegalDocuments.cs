/*
 * Maps each legal document kind to a bundled text file, a display title and an optional web page,
 * and reads the file text. Load does not throw on a failed read. Instead it logs a warning and
 * returns a notice that points to the web version, or asks for reinstallation where no web version
 * exists. LoadAgreementText joins the terms and privacy texts with a separator line.
 */
using System.IO;

namespace ScreenDelta.Services;

/// <summary>
/// 利用規約・プライバシーポリシー・サードパーティ通知の同梱文書（<c>Legal/</c> 下）を扱う。
/// <see cref="CurrentAgreementVersion"/> は現行の同意文書のバージョン。
/// </summary>
public static class LegalDocuments
{
    public const string CurrentAgreementVersion = "2026-09-26.2";

    /// <summary>同梱文書（Legal\ 下）のパス。無くてもアプリは動く。</summary>
    public static string DirectoryPath => Path.Combine(AppContext.BaseDirectory, "Legal");

    /// <summary>
    /// Kinds outside the three handled values throw ArgumentOutOfRangeException. Load calls this
    /// before its try block, so such a value propagates out of Load.
    /// </summary>
    public static string GetFileName(LegalDocumentKind kind) => kind switch
    {
        LegalDocumentKind.Terms => "TERMS.txt",
        LegalDocumentKind.Privacy => "PRIVACY.txt",
        LegalDocumentKind.ThirdPartyNotices => "THIRD-PARTY-NOTICES.txt",
        _ => throw new ArgumentOutOfRangeException(nameof(kind)),
    };

    public static string GetTitle(LegalDocumentKind kind) => kind switch
    {
        LegalDocumentKind.Terms => "ソフトウェア使用許諾契約書（利用規約）",
        LegalDocumentKind.Privacy => "プライバシーポリシー",
        LegalDocumentKind.ThirdPartyNotices => "サードパーティ ライセンス",
        _ => throw new ArgumentOutOfRangeException(nameof(kind)),
    };

    /// <summary>Web 上の現行版（同梱ファイルが読めないときの案内に使う）。サードパーティ通知には Web 版がない。</summary>
    public static string? GetOnlineUrl(LegalDocumentKind kind) => kind switch
    {
        LegalDocumentKind.Terms => "https://weldedex-works.web.app/terms#screendelta",
        LegalDocumentKind.Privacy => "https://weldedex-works.web.app/privacy#screendelta",
        _ => null,
    };

    /// <summary>
    /// 文書本文。同梱ファイルが無い・読めないときは案内文（Web 版があればその URL 付き）を返す。
    /// </summary>
    public static string Load(LegalDocumentKind kind)
    {
        var path = Path.Combine(DirectoryPath, GetFileName(kind));

        try
        {
            return File.ReadAllText(path);
        }
        catch (Exception ex)
        {
            // Every exception from the read, such as a missing file or denied access, is logged
            // and turned into a message rather than rethrown.
            AppLogger.Warn("同梱文書を読み込めませんでした: " + path, ex);

            // Terms and Privacy get their web address appended. ThirdPartyNotices has no web
            // version, so it gets reinstall advice instead.
            var online = GetOnlineUrl(kind);
            return "同梱ファイル " + GetFileName(kind) + " を読み込めませんでした。" +
                (online is null ? "\nアプリを再インストールしてください。" : "\n最新版は次のページでご確認ください。\n" + online);
        }
    }

    /// <summary>利用規約＋プライバシーポリシーの全文（同梱ファイルの本文を区切り線でつなぐ）。</summary>
    public static string LoadAgreementText()
    {
        // Because Load substitutes a notice on failure, the joined text still has both parts and
        // the separator even when one or both files cannot be read.
        return Load(LegalDocumentKind.Terms) + "\n\n" +
            "============================================================\n\n" +
            Load(LegalDocumentKind.Privacy);
    }
}
