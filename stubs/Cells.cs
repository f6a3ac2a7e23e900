// Stand-in for Aspose.Cells: only what ExcelTool calls. NPOI works on the workbook's .xlsx form, LibreOffice
// converts other formats and makes PDF, DocumentFormat.OpenXml drops the unused named styles from a saved .xlsx.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
    // The licence check: it always refuses.
    public class License : RefusedLicense
    {
    }

    public enum SaveFormat
    {
        Pdf,
        Xlsx,
        Excel97To2003
    }

    public class Workbook
    {
        private readonly string file;
        private XSSFWorkbook book;
        private bool dropStyles;

        public Workbook(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }
            file = fileName;
        }

        public WorksheetCollection Worksheets
        {
            get { return new WorksheetCollection(Load()); }
        }

        // The .xlsx form, read when the sheets are first touched.
        private XSSFWorkbook Load()
        {
            if (book == null)
            {
                string xlsx = file;
                if (Path.GetExtension(file).ToLower() != ".xlsx")
                {
                    xlsx = Tools.Temp(".xlsx");
                    Tools.Convert(file, "xlsx:Calc MS Excel 2007 XML", xlsx);
                }
                using (FileStream stream = File.OpenRead(xlsx))
                {
                    book = new XSSFWorkbook(stream);
                }
            }
            return book;
        }

        /// <summary>
        /// Nothing is removed here: the flag only makes Save strip, from the .xlsx it writes, the
        /// named cell styles that no used cell format is based on, while the loaded workbook keeps
        /// all its styles; Aspose removes unused styles from the workbook itself.
        /// </summary>
        public void RemoveUnusedStyles()
        {
            Load();
            dropStyles = true;
        }

        public void Save(string fileName)
        {
            Save(fileName, Path.GetExtension(fileName).TrimStart('.').ToLower());
        }

        public void Save(string fileName, SaveFormat format)
        {
            Save(fileName, format == SaveFormat.Pdf ? "pdf" : format == SaveFormat.Xlsx ? "xlsx" : "xls:MS Excel 97");
        }

        private void Save(string fileName, string format)
        {
            if (book == null)
            {
                Tools.Convert(file, format, fileName);
                return;
            }
            string xlsx = Tools.Temp(".xlsx");
            using (FileStream stream = File.Create(xlsx))
            {
                book.Write(stream);
            }
            if (dropStyles)
            {
                DropUnusedStyles(xlsx);
            }
            if (format == "xlsx")
            {
                File.Copy(xlsx, fileName, true);
            }
            else
            {
                Tools.Convert(xlsx, format, fileName);
            }
        }

        // Removes the named cell styles on which no cell's format is based.
        private static void DropUnusedStyles(string xlsx)
        {
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(xlsx, true))
            {
                HashSet<uint> used = new HashSet<uint> { 0 };
                foreach (WorksheetPart part in document.WorkbookPart.WorksheetParts)
                {
                    used.UnionWith(part.Worksheet.Descendants<Cell>().Select(cell => cell.StyleIndex?.Value ?? 0));
                }
                Stylesheet styles = document.WorkbookPart.WorkbookStylesPart.Stylesheet;
                List<CellFormat> formats = styles.CellFormats.Elements<CellFormat>().ToList();
                HashSet<uint> based = used.Where(i => i < formats.Count).Select(i => formats[(int)i].FormatId?.Value ?? 0).ToHashSet();
                foreach (CellStyle style in styles.CellStyles.Elements<CellStyle>().Where(style => !based.Contains(style.FormatId.Value)).ToList())
                {
                    style.Remove();
                }
                styles.CellStyles.Count = (uint)styles.CellStyles.Count();
            }
        }
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly XSSFWorkbook book;

        internal WorksheetCollection(XSSFWorkbook book)
        {
            this.book = book;
        }

        public int Count
        {
            get { return book.NumberOfSheets; }
        }

        public Worksheet this[int index]
        {
            get { return new Worksheet(book, (XSSFSheet)book.GetSheetAt(index)); }
        }

        public Worksheet Add(string name)
        {
            return new Worksheet(book, (XSSFSheet)book.CreateSheet(name));
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return Enumerable.Range(0, Count).Select(index => this[index]).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Worksheet
    {
        private readonly XSSFWorkbook book;
        private XSSFSheet sheet;

        internal Worksheet(XSSFWorkbook book, XSSFSheet sheet)
        {
            this.book = book;
            this.sheet = sheet;
        }

        public IEnumerable<Drawing.Picture> Pictures
        {
            get
            {
                XSSFDrawing drawing = sheet.GetDrawingPatriarch();
                if (drawing == null)
                {
                    return new Drawing.Picture[0];
                }
                return drawing.GetShapes().OfType<XSSFPicture>().Select(picture => new Drawing.Picture((XSSFPictureData)picture.PictureData)).ToList();
            }
        }

        // The source's cells, styles and formulas take this sheet's place, under its name.
        public void Copy(Worksheet source)
        {
            string name = sheet.SheetName;
            int index = book.GetSheetIndex(sheet);
            // The sheet is removed and the source copied in at the same position under the same
            // name, so only this Worksheet is pointed at the new sheet; in Aspose the worksheet
            // keeps its identity and just receives the source's contents.
            book.RemoveSheetAt(index);
            source.sheet.CopyTo(book, name, true, true);
            book.SetSheetOrder(name, index);
            sheet = (XSSFSheet)book.GetSheet(name);
        }
    }
}

namespace Aspose.Cells.Drawing
{
    public class Picture
    {
        private readonly XSSFPictureData data;

        internal Picture(XSSFPictureData data)
        {
            this.data = data;
        }

        // Set, the bytes are written into the picture's part of the package.
        public byte[] Data
        {
            get { return data.Data; }
            set
            {
                using (Stream stream = data.GetPackagePart().GetOutputStream())
                {
                    stream.Write(value, 0, value.Length);
                }
            }
        }
    }
}
