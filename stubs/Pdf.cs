// Stand-in for Aspose.Pdf: only what PDFTool calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Aspose.Pdf
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No Aspose.Pdf licence: the stand-in always refuses.");
        }

        public void SetLicense(string fileName)
        {
            throw new InvalidOperationException("No Aspose.Pdf licence: the stand-in always refuses.");
        }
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
        public bool RecognizeBullets { get; set; }
    }

    public class Document
    {
        public Document()
        {
            throw new NotSupportedException();
        }

        public Document(string fileName) : this(fileName, (string)null)
        {
        }

        public Document(string fileName, string password)
        {
            throw new NotSupportedException();
        }

        public Document(string fileName, XpsLoadOptions options)
        {
            throw new NotSupportedException();
        }

        public PageCollection Pages
        {
            get { throw new NotSupportedException(); }
        }

        public Form Form
        {
            get { throw new NotSupportedException(); }
        }

        public void Decrypt()
        {
            throw new NotSupportedException();
        }

        public void Convert(string logFile, PdfFormat format, ConvertErrorAction action)
        {
            throw new NotSupportedException();
        }

        public void RemovePdfaCompliance()
        {
            throw new NotSupportedException();
        }

        public void OptimizeResources(Optimization.OptimizationOptions options)
        {
            throw new NotSupportedException();
        }

        public void Save(string fileName)
        {
            throw new NotSupportedException();
        }

        public void Save(string fileName, SaveFormat format)
        {
            throw new NotSupportedException();
        }

        public void Save(string fileName, DocSaveOptions options)
        {
            throw new NotSupportedException();
        }
    }

    public class PageCollection : IEnumerable<Page>
    {
        public int Count
        {
            get { throw new NotSupportedException(); }
        }

        public Page this[int number]
        {
            get { throw new NotSupportedException(); }
        }

        public void Add(Page page)
        {
            throw new NotSupportedException();
        }

        public void Delete()
        {
            throw new NotSupportedException();
        }

        public IEnumerator<Page> GetEnumerator()
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Page
    {
        public List<Annotations.Annotation> Annotations
        {
            get { throw new NotSupportedException(); }
        }
    }

    public class Form
    {
        public Field[] Fields
        {
            get { throw new NotSupportedException(); }
        }
    }

    public class Field
    {
        public void Flatten()
        {
            throw new NotSupportedException();
        }
    }
}

namespace Aspose.Pdf.Annotations
{
    public class Annotation
    {
        public void Flatten()
        {
            throw new NotSupportedException();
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
