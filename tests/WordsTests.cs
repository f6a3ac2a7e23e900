/*
 * Tests WordsTool converting .docx and plain text to the Word 97 .doc format, refusing a broken
 * input, and merging two documents in order. Outputs are checked by their OLE header and by their
 * text read back through LibreOffice.
 */
using Xunit;

namespace OfficeTools.Tests
{
    // Word documents to .doc and merged, behind the licence.
    public class WordsTests
    {
        [Theory]
        [InlineData("one.docx", "First document")]
        [InlineData("note.txt", "Plain text note")]
        public void ConvertsToWord97(string input, string text)
        {
            CmdInfo info = new CmdInfo { inFile = Files.Fixture(input), outFile = Files.Out(".doc") };
            Assert.Equal((int)ERROR_CODE.SUCCESS, new WordsTool().Convert(info));
            Assert.True(Files.StartsWith(info.outFile, Files.Ole));
            Assert.Contains(text, Files.Text(info.outFile));
        }

        [Fact]
        public void RefusesWhatIsNoDocument()
        {
            string junk = Files.Out(".docx");
            // Eight bytes that begin like a zip but hold no document, so the tool must return an
            // error code instead of throwing.
            File.WriteAllBytes(junk, new byte[] { 0x50, 0x4B, 3, 4, 0, 0, 0xFF, 0xFE });
            CmdInfo info = new CmdInfo { inFile = junk, outFile = Files.Out(".doc") };
            Assert.Equal((int)ERROR_CODE.CAN_NOT_COVERT_FILE, new WordsTool().Convert(info));
        }

        [Fact]
        public void MergesInOrder()
        {
            string merged = Files.Out(".docx");
            Assert.True(new WordsTool().Merge(Files.Fixture("one.docx"), Files.Fixture("two.docx"), merged));
            string text = Files.Text(merged);
            // Contains on the next line keeps a missing first text, which gives -1, from passing
            // this order check.
            Assert.True(text.IndexOf("First document") < text.IndexOf("Second document"));
            Assert.Contains("First document", text);

            string failed = Files.Out(".docx");
            File.WriteAllText(failed, "an older output");
            // A failed merge returns false and must also remove the older file already at the
            // output path.
            Assert.False(new WordsTool().Merge(Files.Fixture("one.docx"), failed + ".missing", failed));
            Assert.False(File.Exists(failed));
        }
    }
}
