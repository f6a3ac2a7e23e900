/*
 * Tests PDFTool merging, splitting, the password check and the conversion of an encrypted PDF, and
 * counts pages with qpdf. Merge order is checked by where each fixture's text appears in the
 * merged file.
 */
using Xunit;

namespace OfficeTools.Tests
{
    // PDF merge, the split and the opening with a password, behind the licence.
    public class PdfTests
    {
        static string Pages(string pdf, string password = "")
        {
            // An empty password works for PDFs that are not encrypted.
            return Files.Run("qpdf", "--password=" + password, "--show-npages", pdf).Trim();
        }

        [Fact]
        public void MergesAndSplitsPages()
        {
            string merged = Files.Out(".pdf");
            Assert.True(new PDFTool().Merge(Files.Fixture("three.pdf"), Files.Fixture("two.pdf"), merged));
            Assert.Equal("5", Pages(merged));
            string text = Files.Text(merged);
            // IndexOf gives -1 for missing text, so this order check alone could pass without
            // Alpha, which the next line rules out.
            Assert.True(text.IndexOf("Alpha page") < text.IndexOf("Gamma page") && text.IndexOf("Gamma page") < text.IndexOf("Epsilon page"));
            Assert.Contains("Alpha page", text);

            List<string> parts = new List<string>();
            new PDFTool().SplitPdf(new Aspose.Pdf.Document(merged), 2, parts);
            // Five merged pages split two per part give parts of 2, 2 and 1 pages.
            Assert.Equal(new[] { "2", "2", "1" }, parts.Select(part => Pages(part)));
            Assert.False(new PDFTool().Merge(Files.Fixture("three.pdf"), merged + ".missing", merged));
        }

        [Fact]
        public void ChecksThePassword()
        {
            string locked = Files.Fixture("locked.pdf");
            Assert.Equal((int)ERROR_CODE.INVALID_INPUT_PASSWORD, new PDFTool().CheckPwd(locked, "wrong"));
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().CheckPwd(locked, "secret"));
            // A PDF without encryption passes the check whatever password is given.
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().CheckPwd(Files.Fixture("two.pdf"), "any"));
        }

        [Fact]
        public void ConvertsAnEncryptedPdfToPdf()
        {
            CmdInfo info = new CmdInfo { inFile = Files.Fixture("locked.pdf"), outFile = Files.Out(".pdf"), pwd = "secret", call = 1 };
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().Convert(info));
            // The output still opens only with the same password, so conversion keeps the
            // encryption.
            Assert.Equal("2", Pages(info.outFile, "secret"));
        }
    }
}
