/*
 * Drives PPTTool on fixture decks: PDF conversion with a page count and slide order, compression
 * checked through the zip entries and slide text, and merging in order. SlideTexts reads slides in
 * presentation order, so the merge and compression checks compare order as well as content.
 */
using System.IO.Compression;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace OfficeTools.Tests
{
    // Presentations to PDF, compressed and merged, behind the licence.
    public class SlidesTests
    {
        static List<string> SlideTexts(string pptx)
        {
            using PresentationDocument document = PresentationDocument.Open(pptx, false);
            PresentationPart part = document.PresentationPart;
            // Slides are taken in SlideIdList order through their relationship ids, which is the
            // order they are shown in, not the order of parts in the package.
            return part.Presentation.SlideIdList.Elements<DocumentFormat.OpenXml.Presentation.SlideId>()
                .Select(id => ((SlidePart)part.GetPartById(id.RelationshipId)).Slide.InnerText).ToList();
        }

        static List<string> Entries(string pptx, string folder)
        {
            using ZipArchive zip = ZipFile.OpenRead(pptx);
            // Entries are matched by name prefix, so every slideLayout part counts.
            return zip.Entries.Where(entry => entry.FullName.StartsWith(folder)).Select(entry => entry.FullName).ToList();
        }

        [Fact]
        public void ConvertsToPdf()
        {
            CmdInfo info = new CmdInfo { inFile = Files.Fixture("deck.pptx"), outFile = Files.Out(".pdf") };
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PPTTool().Convert(info));
            Assert.Equal("2", Files.Run("qpdf", "--show-npages", info.outFile).Trim());
            string text = Files.Text(info.outFile);
            // The next line makes sure the text is there, since a missing first slide gives -1 and
            // would pass this check.
            Assert.True(text.IndexOf("Slide one text") < text.IndexOf("Slide two text"));
            Assert.Contains("Slide one text", text);
        }

        [Fact]
        public void CompressesPicturesAndLayouts()
        {
            CmdInfo info = new CmdInfo { inFile = Files.Fixture("deck.pptx"), outFile = Files.Out(".pptx"), cpQuality = 20 };
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PPTTool().Compress(info));
            Assert.True(new FileInfo(info.outFile).Length < new FileInfo(info.inFile).Length);
            using (ZipArchive zip = ZipFile.OpenRead(info.outFile))
            {
                List<ZipArchiveEntry> media = zip.Entries.Where(entry => entry.FullName.StartsWith("ppt/media/")).ToList();
                // After compression the deck must hold two media files, and each must begin with
                // the byte 0xFF.
                Assert.Equal(2, media.Count);
                Assert.All(media, entry => Assert.Equal(0xFF, entry.Open().ReadByte()));
            }
            // Fewer layout parts must remain, while slide text is the same and in the same order.
            Assert.True(Entries(info.outFile, "ppt/slideLayouts/slideLayout").Count < Entries(info.inFile, "ppt/slideLayouts/slideLayout").Count);
            Assert.Equal(SlideTexts(info.inFile), SlideTexts(info.outFile));

            info.outFile = Files.Out(".ppt");
            // The same compression can write a .ppt, checked by its OLE header.
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PPTTool().Compress(info));
            Assert.True(Files.StartsWith(info.outFile, Files.Ole));
            info.outFile = Files.Out(".odp");
            // An .odp output is refused with NOT_SUPPORT_CONVERT.
            Assert.Equal((int)ERROR_CODE.NOT_SUPPORT_CONVERT, new PPTTool().Compress(info));
        }

        [Fact]
        public void MergesSlides()
        {
            string merged = Files.Out(".pptx");
            Assert.True(new PPTTool().Merge(Files.Fixture("deck.pptx"), Files.Fixture("extra.pptx"), merged));
            // The deck's two slides come first, then the extra deck's one.
            Assert.Equal(new[] { "Slide one text", "Slide two text", "Slide three text" }, SlideTexts(merged));
            // A failed merge is no success, though an older output is there.
            Assert.False(new PPTTool().Merge(Files.Fixture("deck.pptx"), merged + ".missing", merged));
        }
    }
}
