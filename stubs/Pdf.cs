// Stand-in for Aspose.Pdf: only what PDFTool calls. qpdf holds the document model (pages, passwords, decryption,
// flattening, annotations and fields read from its JSON); Ghostscript makes PDF/A, removes it, optimises and writes
// OXPS; mutool reads OXPS; LibreOffice makes doc, docx, pptx, html, and from that html epub and xlsx.
// qpdf flattens all annotations and form fields of a document or none: flattening one flattens them all.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Aspose.Pdf
{
    // The licence check: it always refuses.
    public class License : RefusedLicense
    {
    }

    public class InvalidPasswordException : Exception
    {
        public InvalidPasswordException(string message) : base(message)
        {
        }
    }

    public enum SaveFormat
    {
        Pdf,
        Pptx,
        Excel,
        Html,
        Epub,
        Xps
    }

    public enum PdfFormat
    {
        PDF_A_1B,
        PDF_A_2B,
        PDF_A_3B
    }

    public enum ConvertErrorAction
    {
        Delete
    }

    public class XpsLoadOptions
    {
    }

    public class DocSaveOptions
    {
        public enum DocFormat
        {
            Doc,
            DocX
        }

        public enum RecognitionMode
        {
            Textbox
        }

        public DocFormat Format { get; set; }
        public RecognitionMode Mode { get; set; }
    }

    // A document is its own file (none for a new one) and the pages it holds, each a page of an opened document.
    public class Document
    {
        private string file;
        private string password;
        private bool decrypt;
        private JObject json;
        internal bool FlattenOnSave;

        public Document()
        {
            Pages = new PageCollection();
        }

        public Document(string fileName) : this(fileName, (string)null)
        {
        }

        public Document(string fileName, string password)
        {
            Open(fileName, password);
        }

        public Document(string fileName, XpsLoadOptions options)
        {
            string pdf = Tools.Temp(".pdf");
            Tools.Check("mutool", "convert", "-o", pdf, fileName);
            Open(pdf, null);
        }

        private void Open(string fileName, string password)
        {
            string output;
            try
            {
                output = Tools.Check("qpdf", "--password=" + password, "--show-npages", fileName);
            }
            catch (IOException e) when (e.Message.Contains("invalid password"))
            {
                throw new InvalidPasswordException(e.Message);
            }
            file = fileName;
            this.password = password;
            json = null;
            FlattenOnSave = false;
            Pages = new PageCollection();
            int count = int.Parse(output.Split('\n')[0]);
            for (int number = 1; number <= count; number++)
            {
                Pages.Add(new Page(this, number));
            }
        }

        public PageCollection Pages { get; private set; }

        public Form Form
        {
            get { return new Form(this); }
        }

        internal JObject Json
        {
            get
            {
                if (json == null)
                {
                    string output = Tools.Check("qpdf", "--json=2", "--json-key=pages", "--json-key=acroform", "--json-key=qpdf", "--password=" + password, file);
                    json = JObject.Load(new JsonTextReader(new StringReader(output)));
                }
                return json;
            }
        }

        public void Decrypt()
        {
            decrypt = true;
        }

        public void Convert(string logFile, PdfFormat format, ConvertErrorAction action)
        {
            // The ConvertErrorAction is not read; Ghostscript's compatibility policy 1 leaves out
            // what would break PDF/A instead, where Aspose acts on the given action. The level is
            // the enum's position plus one, so PDF_A_2B gives -dPDFA=2.
            Rewrite(logFile, "-dPDFA=" + ((int)format + 1), "-dPDFACompatibilityPolicy=1", "-sColorConversionStrategy=RGB");
        }

        public void RemovePdfaCompliance()
        {
            Rewrite(null);
        }

        // Ghostscript rewrites the document with each option's switch; unused objects and streams are not written.
        public void OptimizeResources(Optimization.OptimizationOptions options)
        {
            // ImageCompressionOptions.Version, AllowReusePageContent and the two Remove flags are
            // not read here, unlike in Aspose, where each of these settings changes the result.
            Optimization.ImageCompressionOptions images = options.ImageCompressionOptions;
            List<string> switches = new List<string>();
            if (images.CompressImages)
            {
                switches.AddRange(new[] { "-dPassThroughJPEGImages=false", "-dAutoFilterColorImages=false", "-dAutoFilterGrayImages=false", "-dColorImageFilter=/DCTEncode", "-dGrayImageFilter=/DCTEncode", "-dJPEGQ=" + images.ImageQuality });
            }
            if (images.ResizeImages)
            {
                foreach (string kind in new[] { "Color", "Gray", "Mono" })
                {
                    switches.AddRange(new[] { "-dDownsample" + kind + "Images=true", "-d" + kind + "ImageResolution=" + images.MaxResolution, "-d" + kind + "ImageDownsampleThreshold=1.0" });
                }
            }
            if (images.Encoding == Optimization.ImageEncoding.Flate)
            {
                switches.AddRange(new[] { "-dAutoFilterColorImages=false", "-dAutoFilterGrayImages=false", "-dColorImageFilter=/FlateEncode", "-dGrayImageFilter=/FlateEncode" });
            }
            if (options.LinkDuplcateStreams)
            {
                switches.Add("-dDetectDuplicateImages=true");
            }
            if (options.UnembedFonts)
            {
                switches.Add("-dEmbedAllFonts=false");
            }
            Rewrite(null, switches.ToArray());
        }

        // Ghostscript's pdfwrite rewrites the document, which then reads the result; what it said goes to the log.
        private void Rewrite(string logFile, params string[] switches)
        {
            string pdf = Tools.Temp(".pdf");
            string output = Tools.Check("gs", new[] { "-sDEVICE=pdfwrite", "-o", pdf }.Concat(switches).Append(Plain()).ToArray());
            if (logFile != null)
            {
                File.WriteAllText(logFile, output);
            }
            Open(pdf, null);
        }

        // The pages written with one qpdf run, keeping the own file's encryption unless asked not to.
        private void Write(string fileName, bool plain)
        {
            List<string> args = new List<string> { file ?? "--empty" };
            if (file != null)
            {
                args.Add("--password=" + password);
            }
            if (plain)
            {
                args.Add("--decrypt");
            }
            if (FlattenOnSave)
            {
                args.AddRange(new[] { "--flatten-annotations=all", "--generate-appearances" });
            }
            args.Add("--pages");
            foreach (Page page in Pages)
            {
                args.AddRange(new[] { page.Owner.file, "--password=" + page.Owner.password, page.Number.ToString() });
            }
            args.AddRange(new[] { "--", fileName });
            Tools.Check("qpdf", args.ToArray());
        }

        private string Plain()
        {
            string pdf = Tools.Temp(".pdf");
            Write(pdf, true);
            return pdf;
        }

        public void Save(string fileName)
        {
            Write(fileName, decrypt);
        }

        public void Save(string fileName, SaveFormat format)
        {
            if (format == SaveFormat.Pdf)
            {
                Save(fileName);
            }
            else if (format == SaveFormat.Xps)
            {
                Tools.Check("gs", "-sDEVICE=xpswrite", "-o", fileName, Plain());
            }
            else if (format == SaveFormat.Pptx)
            {
                Tools.Convert(Plain(), "pptx", fileName, "impress_pdf_import");
            }
            else
            {
                // LibreOffice's own PDF import keeps the text as text in html; epub and xlsx are made from that html.
                string html = format == SaveFormat.Html ? fileName : Tools.Temp(".html");
                Tools.Convert(Plain(), "html", html);
                if (format == SaveFormat.Epub)
                {
                    Tools.Convert(html, "epub", fileName, "HTML (StarWriter)");
                }
                else if (format == SaveFormat.Excel)
                {
                    Tools.Convert(html, "xlsx", fileName, "HTML (StarCalc)");
                }
            }
        }

        public void Save(string fileName, DocSaveOptions options)
        {
            string format = options.Format == DocSaveOptions.DocFormat.DocX ? "docx:MS Word 2007 XML" : "doc:MS Word 97";
            // DocSaveOptions.Mode is not read: LibreOffice's writer_pdf_import alone decides the
            // layout, whereas Aspose chooses its recognition of the page with that mode.
            Tools.Convert(Plain(), format, fileName, "writer_pdf_import");
        }
    }

    public class PageCollection : IEnumerable<Page>
    {
        private readonly List<Page> pages = new List<Page>();

        internal PageCollection()
        {
        }

        public int Count
        {
            get { return pages.Count; }
        }

        public Page this[int number]
        {
            get { return pages[number - 1]; }
        }

        public void Add(Page page)
        {
            // The page stays a reference to its owner's file and page number, which qpdf reads
            // only when this document is saved; Aspose copies the page into this document when it
            // is added.
            pages.Add(page);
        }

        public void Delete()
        {
            pages.Clear();
        }

        public IEnumerator<Page> GetEnumerator()
        {
            return pages.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Page
    {
        internal readonly Document Owner;
        internal readonly int Number;

        internal Page(Document owner, int number)
        {
            Owner = owner;
            Number = number;
        }

        // The page object's /Annots in qpdf's JSON, an array or a reference to one.
        public List<Annotations.Annotation> Annotations
        {
            get
            {
                JObject objects = (JObject)Owner.Json["qpdf"][1];
                JToken annotations = objects["obj:" + Owner.Json["pages"][Number - 1]["object"]]["value"]["/Annots"];
                if (annotations is JValue)
                {
                    annotations = objects["obj:" + annotations]["value"];
                }
                // Each entry holds only the document and stands for no particular annotation, so
                // it carries none of the type, position or contents that Aspose gives each
                // annotation in its collection.
                return (annotations ?? new JArray()).Select(annotation => new Annotations.Annotation(Owner)).ToList();
            }
        }
    }

    public class Form
    {
        internal Form(Document document)
        {
            Fields = document.Json["acroform"]["fields"].Select(field => new Field(document)).ToArray();
        }

        public Field[] Fields { get; }
    }

    public class Field : Annotations.Annotation
    {
        internal Field(Document document) : base(document)
        {
        }
    }
}

namespace Aspose.Pdf.Annotations
{
    public class Annotation
    {
        private readonly Document document;

        internal Annotation(Document document)
        {
            this.document = document;
        }

        // Flattens all the document's annotations and fields when it is saved (qpdf does all or none).
        public void Flatten()
        {
            document.FlattenOnSave = true;
        }
    }
}

namespace Aspose.Pdf.Optimization
{
    public enum ImageCompressionVersion
    {
        Mixed
    }

    public enum ImageEncoding
    {
        Flate
    }

    public class ImageCompressionOptions
    {
        public ImageCompressionVersion Version { get; set; }
        public bool CompressImages { get; set; }
        public int ImageQuality { get; set; }
        public bool ResizeImages { get; set; }
        public int MaxResolution { get; set; }
        public ImageEncoding? Encoding { get; set; }
    }

    public class OptimizationOptions
    {
        public ImageCompressionOptions ImageCompressionOptions { get; } = new ImageCompressionOptions();
        public bool RemoveUnusedObjects { get; set; }
        public bool RemoveUnusedStreams { get; set; }
        public bool LinkDuplcateStreams { get; set; }
        public bool AllowReusePageContent { get; set; }
        public bool UnembedFonts { get; set; }
    }
}
