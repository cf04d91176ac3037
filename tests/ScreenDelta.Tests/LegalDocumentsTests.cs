using ScreenDelta.Services;

namespace ScreenDelta.Tests;

public class LegalDocumentsTests
{
    [Fact]
    public void BundledFileIsRead_AndAMissingOneGivesANoticeWithTheOnlineAddressWhereThereIsOne()
    {
        Directory.CreateDirectory(LegalDocuments.DirectoryPath);
        var termsPath = Path.Combine(LegalDocuments.DirectoryPath, "TERMS.txt");
        File.WriteAllText(termsPath, "Terms body");
        try
        {
            var privacy = LegalDocuments.Load(LegalDocumentKind.Privacy);
            var notices = LegalDocuments.Load(LegalDocumentKind.ThirdPartyNotices);

            Assert.Equal("Terms body", LegalDocuments.Load(LegalDocumentKind.Terms));
            Assert.StartsWith("同梱ファイル PRIVACY.txt を読み込めませんでした。", privacy);
            Assert.EndsWith("\nhttps://weldedex-works.web.app/privacy#screendelta", privacy);
            Assert.StartsWith("同梱ファイル THIRD-PARTY-NOTICES.txt を読み込めませんでした。", notices);
            Assert.DoesNotContain("https://", notices);
            Assert.Matches("^Terms body\n\n=+\n\n同梱ファイル PRIVACY.txt ", LegalDocuments.LoadAgreementText());
        }
        finally
        {
            File.Delete(termsPath);
        }
    }
}
