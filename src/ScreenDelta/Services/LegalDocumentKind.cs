/*
 * Names the three kinds of legal document: terms, privacy, and third-party notices.
 */
namespace ScreenDelta.Services;

public enum LegalDocumentKind
{
    Terms,
    Privacy,
    ThirdPartyNotices
}
