// Stand-in for Aspose.Words: only what WordsTool calls.
using System;
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No Aspose.Words licence: the stand-in always refuses.");
        }

        public void SetLicense(string fileName)
        {
            throw new InvalidOperationException("No Aspose.Words licence: the stand-in always refuses.");
        }
    }

    public enum SaveFormat
    {
        Doc
    }

    public enum ImportFormatMode
    {
        KeepSourceFormatting
    }

    public class Document
    {
        public Document(string fileName)
        {
            throw new NotSupportedException();
        }

        public void AppendDocument(Document source, ImportFormatMode mode)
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
    }
}
