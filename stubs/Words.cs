// Stand-in for Aspose.Words: only what WordsTool calls. LibreOffice converts, DocumentFormat.OpenXml appends.
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    // The licence check: it always refuses.
    public class License : RefusedLicense
    {
    }

    public enum SaveFormat
    {
        Doc
    }

    public enum ImportFormatMode
    {
        KeepSourceFormatting
    }

    // A document is its file; saving is a LibreOffice conversion.
    public class Document
    {
        private string file;

        public Document(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }
            file = fileName;
        }

        // The source is added whole at the end of a .docx copy of this document as an altChunk, which LibreOffice
        // makes into real text when it saves.
        public void AppendDocument(Document source, ImportFormatMode mode)
        {
            string docx = Tools.Temp(".docx");
            Tools.Convert(file, "docx:MS Word 2007 XML", docx);
            string sourceDocx = Tools.Temp(".docx");
            Tools.Convert(source.file, "docx:MS Word 2007 XML", sourceDocx);
            using (WordprocessingDocument word = WordprocessingDocument.Open(docx, true))
            {
                MainDocumentPart main = word.MainDocumentPart;
                AlternativeFormatImportPart part = main.AddAlternativeFormatImportPart(AlternativeFormatImportPartType.WordprocessingML);
                using (FileStream stream = File.OpenRead(sourceDocx))
                {
                    part.FeedData(stream);
                }
                AltChunk chunk = new AltChunk { Id = main.GetIdOfPart(part) };
                Body body = main.Document.Body;
                SectionProperties last = body.Elements<SectionProperties>().LastOrDefault();
                if (last != null)
                {
                    body.InsertBefore(chunk, last);
                }
                else
                {
                    body.Append(chunk);
                }
            }
            file = docx;
        }

        public void Save(string fileName)
        {
            Tools.Convert(file, Path.GetExtension(fileName).TrimStart('.').ToLower(), fileName);
        }

        public void Save(string fileName, SaveFormat format)
        {
            Tools.Convert(file, "doc:MS Word 97", fileName);
        }
    }
}
