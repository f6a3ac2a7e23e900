// Stand-in for Aspose.Slides: only what PPTTool calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Aspose.Slides
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No Aspose.Slides licence: the stand-in always refuses.");
        }

        public void SetLicense(string fileName)
        {
            throw new InvalidOperationException("No Aspose.Slides licence: the stand-in always refuses.");
        }
    }

    public enum FillType
    {
        NotDefined,
        Picture
    }

    public interface IPPImage
    {
        byte[] BinaryData { get; }
        void ReplaceImage(byte[] data);
    }

    public interface IPictureFrame
    {
        PictureFillFormat PictureFormat { get; }
    }

    public class Presentation
    {
        public Presentation(string fileName)
        {
            throw new NotSupportedException();
        }

        public SlideCollection Slides
        {
            get { throw new NotSupportedException(); }
        }

        public ImageCollection Images
        {
            get { throw new NotSupportedException(); }
        }

        public void Save(string fileName, Export.SaveFormat format)
        {
            throw new NotSupportedException();
        }
    }

    public class ImageCollection
    {
        public IPPImage AddImage(byte[] data)
        {
            throw new NotSupportedException();
        }
    }

    public class SlideCollection : IEnumerable<Slide>
    {
        public int Count
        {
            get { throw new NotSupportedException(); }
        }

        public Slide this[int index]
        {
            get { throw new NotSupportedException(); }
        }

        public Slide AddClone(Slide source)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<Slide> GetEnumerator()
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Slide
    {
        public List<Shape> Shapes
        {
            get { throw new NotSupportedException(); }
        }
    }

    public class Shape
    {
        public FillFormat FillFormat
        {
            get { throw new NotSupportedException(); }
        }
    }

    public class AutoShape : Shape
    {
    }

    public class PictureFrame : Shape, IPictureFrame
    {
        public PictureFillFormat PictureFormat
        {
            get { throw new NotSupportedException(); }
        }
    }

    public class FillFormat
    {
        public FillType FillType
        {
            get { throw new NotSupportedException(); }
        }

        public PictureFillFormat PictureFillFormat
        {
            get { throw new NotSupportedException(); }
        }
    }

    public class PictureFillFormat
    {
        public Picture Picture
        {
            get { throw new NotSupportedException(); }
        }
    }

    public class Picture
    {
        public IPPImage Image
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat
    {
        Pdf,
        Ppt,
        Pptx,
        Ppsm,
        Pptm,
        Potm,
        Potx,
        Pps
    }
}

namespace Aspose.Slides.LowCode
{
    public static class Compress
    {
        public static void RemoveUnusedMasterSlides(Presentation presentation)
        {
            throw new NotSupportedException();
        }

        public static void RemoveUnusedLayoutSlides(Presentation presentation)
        {
            throw new NotSupportedException();
        }
    }
}
