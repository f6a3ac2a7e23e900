/*
 * Drives PDFTool conversion and compression on fixture copies with call set to 1. Outputs are
 * checked by reading them back: zipped formats by the text of all their parts, .doc files as
 * UTF-16, PDF structure through qpdf's JSON, and page text through mutool. The cases cover PDF to
 * several document formats, PDF to and from OXPS, PDF/A made and removed, and compression of
 * pictures, annotations, forms and an encrypted file.
 */
using System.IO.Compression;
using Xunit;

namespace OfficeTools.Tests
{
    // PDF and OXPS to other formats, PDF/A both ways, compression, behind the licence (call set: no split).
    public class PdfConvertTests
    {
        static CmdInfo Command(string input, string output, string type = null)
        {
            // The empty password and call 1 are the defaults for every case here, and tests change
            // them where they need to.
            return new CmdInfo { inFile = Files.Fixture(input), outFile = Files.Out(output), type = type, pwd = "", call = 1 };
        }

        // The text of a zipped document's parts, of a .doc (UTF-16), else of the file.
        static string Text(string file)
        {
            if (!Files.StartsWith(file, new byte[] { 0x50, 0x4B }))
            {
                // A .doc is read as UTF-16 so that text stored as UTF-16 can be found, and any
                // other unzipped file is read as UTF-8.
                return File.ReadAllText(file, file.EndsWith(".doc") ? System.Text.Encoding.Unicode : System.Text.Encoding.UTF8);
            }
            using ZipArchive zip = ZipFile.OpenRead(file);
            // The text of every entry is joined, so a phrase is found in whatever part of the
            // package holds it.
            return string.Concat(zip.Entries.Select(entry => new StreamReader(entry.Open()).ReadToEnd()));
        }

        static string Json(string pdf)
        {
            // Only the acroform and qpdf keys are kept, which is enough to see annotations and
            // form fields.
            return Files.Run("qpdf", "--json=2", "--json-key=acroform", "--json-key=qpdf", pdf);
        }

        [Theory]
        [InlineData(".doc")]
        [InlineData(".docx")]
        [InlineData(".pptx")]
        [InlineData(".html")]
        [InlineData(".epub")]
        [InlineData(".xlsx")]
        public void ConvertsPdfToDocuments(string output)
        {
            CmdInfo info = Command("two.pdf", output);
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().Convert(info));
            string text = Text(info.outFile);
            // Both pages' text must reach every output format, not just the first page.
            Assert.Contains("Delta page", text);
            Assert.Contains("Epsilon page", text);
        }

        [Fact]
        public void ConvertsBetweenPdfAndOxps()
        {
            CmdInfo info = Command("two.pdf", ".oxps");
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().Convert(info));
            // Counting FixedPage elements across all parts gives the page count, one per page of
            // two.pdf.
            Assert.Equal(2, Text(info.outFile).Split("<FixedPage ").Length - 1);

            // An input whose extension is in capitals is read as OXPS too.
            info = Command("two.OXPS", ".pdf");
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().Convert(info));
            Assert.Equal("2", Files.Run("qpdf", "--show-npages", info.outFile).Trim());

            info = Command("two.pdf", ".xyz");
            Assert.Equal((int)ERROR_CODE.OUTPUT_NOT_SUPPORT, new PDFTool().Convert(info));
            // Split into parts (call 0), none of which converts: a failure, not a crash.
            info.call = 0;
            // The same command with call 0 goes through the split path, and an output format that
            // no part can take must give CONVERT_FAIL.
            Assert.Equal((int)ERROR_CODE.CONVERT_FAIL, new PDFTool().Convert(info));
        }

        [Fact]
        public void MakesAndRemovesPdfA()
        {
            CmdInfo info = Command("two.pdf", ".pdf", "P2A");
            // pdfFormat 1 is the PDF/A level asked for, which the regex below checks as part 2.
            info.pdfFormat = 1;
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().Convert(info));
            // The regex accepts both the element form (part>2) and the attribute form (part="2")
            // of the PDF/A id in the file's metadata.
            Assert.Matches("pdfaid:part(>|=.)2", File.ReadAllText(info.outFile));
            // No conversion log may be left beside the output.
            Assert.False(File.Exists(info.outFile + "_log.xml"));

            // The PDF/A output is the input here, with no password and call 1.
            CmdInfo back = new CmdInfo { inFile = info.outFile, outFile = Files.Out(".pdf"), type = "A2P", call = 1 };
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().Convert(back));
            Assert.DoesNotContain("pdfaid", File.ReadAllText(back.outFile));
        }

        [Fact]
        public void CompressesPdf()
        {
            CmdInfo info = Command("picture.pdf", ".pdf");
            info.cpQuality = 20;
            info.cpDpi = 72;
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().Compress(info));
            // The compressed file must be under a quarter of the input's size.
            Assert.True(new FileInfo(info.outFile).Length * 4 < new FileInfo(info.inFile).Length);

            info = Command("form.pdf", ".pdf");
            Assert.Contains("/Annots", Json(info.inFile));
            info.cpAnts = true;
            info.cpForms = true;
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().Compress(info));
            string json = Json(info.outFile);
            Assert.DoesNotContain("/Annots", json);
            Assert.Contains("\"fields\": []", json);
            // Annotations and form fields are gone, but the field's value must still show as page
            // text.
            Assert.Contains("Field value", Files.Text(info.outFile));

            info = Command("locked.pdf", ".pdf");
            info.pwd = "secret";
            Assert.Equal((int)ERROR_CODE.SUCCESS, new PDFTool().Compress(info));
            // The output is written without encryption, and no temporary file may be left beside
            // it.
            Assert.Contains("not encrypted", Files.Run("qpdf", "--show-encryption", info.outFile));
            Assert.False(File.Exists(info.outFile + ".temp.pdf"));
            // The same command with the wrong password must fail on the password check.
            info.pwd = "wrong";
            Assert.Equal((int)ERROR_CODE.INVALID_INPUT_PASSWORD, new PDFTool().Compress(info));
        }
    }
}
