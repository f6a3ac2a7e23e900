/*
 * Drives ExcelTool directly on fixture copies: conversion of .xlsx and .csv to PDF, checked
 * through the PDF's text; compression to a smaller .xlsx, checked by file size, by the count of
 * named styles and by the first picture's bytes; and merging two workbooks into .xlsx or .xls.
 * Failing input is tested through the same calls, which must return an error code or false instead
 * of throwing.
 */
using System.IO.Compression;
using NPOI.XSSF.UserModel;
using Xunit;

namespace OfficeTools.Tests
{
    // Spreadsheets to PDF, compressed and merged, behind the licence.
    public class ExcelTests
    {
        static int NamedStyles(string xlsx)
        {
            using ZipArchive zip = ZipFile.OpenRead(xlsx);
            using StreamReader reader = new StreamReader(zip.GetEntry("xl/styles.xml").Open());
            // The trailing space keeps the cellStyles container out of the count, and Split gives
            // one more piece than there are matches: two styles give three pieces, and so 2.
            return reader.ReadToEnd().Split("<cellStyle ").Length - 1;
        }

        [Theory]
        [InlineData("book.xlsx", "Apple")]
        [InlineData("prices.csv", "Coffee")]
        public void ConvertsToPdf(string input, string text)
        {
            CmdInfo info = new CmdInfo { inFile = Files.Fixture(input), outFile = Files.Out(".pdf") };
            Assert.Equal((int)ERROR_CODE.SUCCESS, new ExcelTool().Convert(info));
            Assert.Contains(text, Files.Text(info.outFile));
        }

        [Fact]
        public void CompressesPicturesAndStyles()
        {
            // cpQuality 20 is the picture quality the compression is asked for.
            CmdInfo info = new CmdInfo { inFile = Files.Fixture("book.xlsx"), outFile = Files.Out(".xlsx"), cpQuality = 20 };
            Assert.Equal((int)ERROR_CODE.SUCCESS, new ExcelTool().Compress(info));
            Assert.True(new FileInfo(info.outFile).Length < new FileInfo(info.inFile).Length);
            Assert.True(NamedStyles(info.outFile) < NamedStyles(info.inFile));
            XSSFWorkbook book = new XSSFWorkbook(info.outFile);
            // The first picture's data must begin with these two bytes after compression, and the
            // cell read next shows that the sheet text survived.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, ((XSSFPictureData)book.GetAllPictures()[0]).Data.Take(2));
            Assert.Equal("Apple", book.GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);

            // The same command is reused with an input that does not exist, which must give an
            // error code rather than an exception.
            info.inFile += ".missing";
            Assert.Equal((int)ERROR_CODE.CAN_NOT_COVERT_FILE, new ExcelTool().Compress(info));
        }

        [Fact]
        public void MergesSheets()
        {
            string merged = Files.Out(".xlsx");
            Assert.True(new ExcelTool().Merge(Files.Fixture("book.xlsx"), Files.Fixture("prices.csv"), merged));
            XSSFWorkbook book = new XSSFWorkbook(merged);
            // The book.xlsx fixture gives the first sheets and the CSV gives one more; the third
            // sheet takes the name xSheet_3 and keeps the CSV's second row.
            Assert.Equal(3, book.NumberOfSheets);
            Assert.Equal("xSheet_3", book.GetSheetName(2));
            Assert.Equal("Tea", book.GetSheetAt(2).GetRow(1).GetCell(0).StringCellValue);

            string old = Files.Out(".xls");
            Assert.True(new ExcelTool().Merge(Files.Fixture("book.xlsx"), Files.Fixture("prices.csv"), old));
            // An .xls output is checked only by its opening bytes, which must match Files.Ole.
            Assert.True(Files.StartsWith(old, Files.Ole));
            // A missing second input makes Merge return false, even though the output path already
            // holds the file from the call above.
            Assert.False(new ExcelTool().Merge(Files.Fixture("book.xlsx"), old + ".missing", old));
        }
    }
}
