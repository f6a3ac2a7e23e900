// Stand-in for Aspose.Cells: only what ExcelTool calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Aspose.Cells
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No Aspose.Cells licence: the stand-in always refuses.");
        }

        public void SetLicense(string fileName)
        {
            throw new InvalidOperationException("No Aspose.Cells licence: the stand-in always refuses.");
        }
    }

    public enum SaveFormat
    {
        Pdf,
        Xlsx,
        Excel97To2003
    }

    public class Workbook
    {
        public Workbook(string fileName)
        {
            throw new NotSupportedException();
        }

        public WorksheetCollection Worksheets
        {
            get { throw new NotSupportedException(); }
        }

        public void RemoveUnusedStyles()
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

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        public int Count
        {
            get { throw new NotSupportedException(); }
        }

        public Worksheet this[int index]
        {
            get { throw new NotSupportedException(); }
        }

        public Worksheet Add(string name)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Worksheet
    {
        public IEnumerable<Drawing.Picture> Pictures
        {
            get { throw new NotSupportedException(); }
        }

        public void Copy(Worksheet source)
        {
            throw new NotSupportedException();
        }
    }
}

namespace Aspose.Cells.Drawing
{
    public class Picture
    {
        public byte[] Data
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
    }
}
