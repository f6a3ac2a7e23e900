// Stand-in for Aspose.Slides: only what PPTTool calls. DocumentFormat.OpenXml works on the presentation's .pptx
// form, LibreOffice converts other formats and makes PDF.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Aspose.Slides
{
    // The licence check: it always refuses.
    public class License : RefusedLicense
    {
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

    public class Presentation : System.IDisposable
    {
        private readonly string file;
        private PresentationDocument document;

        public Presentation(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }
            file = fileName;
        }

        // The .pptx form, read into a copy when the slides are first touched.
        internal PresentationPart Part
        {
            get
            {
                if (document == null)
                {
                    string pptx = Tools.Temp(".pptx");
                    if (Path.GetExtension(file).ToLower() == ".pptx")
                    {
                        File.Copy(file, pptx);
                    }
                    else
                    {
                        Tools.Convert(file, "pptx:Impress MS PowerPoint 2007 XML", pptx);
                    }
                    document = PresentationDocument.Open(pptx, true);
                }
                return document.PresentationPart;
            }
        }

        public SlideCollection Slides
        {
            get { return new SlideCollection(Part); }
        }

        public ImageCollection Images
        {
            get { return new ImageCollection(); }
        }

        public void Save(string fileName, Export.SaveFormat format)
        {
            string source = file;
            if (document != null)
            {
                source = Tools.Temp(".pptx");
                document.Clone(source).Dispose();
            }
            if (format == Export.SaveFormat.Pptx && Path.GetExtension(source).ToLower() == ".pptx")
            {
                File.Copy(source, fileName, true);
            }
            else
            {
                Tools.Convert(source, format == Export.SaveFormat.Ppsm ? "ppsm:Impress MS PowerPoint 2007 XML AutoPlay" : format.ToString().ToLower(), fileName);
            }
        }

        public void Dispose()
        {
            document?.Dispose();
        }
    }

    public class ImageCollection
    {
        // The bytes are kept until they are set as a picture's image.
        public IPPImage AddImage(byte[] data)
        {
            return new PPImage(null, null, data);
        }
    }

    // An image that a slide's relationship names, or bytes not yet in the package.
    internal class PPImage : IPPImage
    {
        private readonly SlidePart slide;
        private readonly string id;
        private readonly byte[] data;

        internal PPImage(SlidePart slide, string id, byte[] data)
        {
            this.slide = slide;
            this.id = id;
            this.data = data;
        }

        public byte[] BinaryData
        {
            get
            {
                if (data != null)
                {
                    return data;
                }
                using (Stream stream = slide.GetPartById(id).GetStream())
                using (MemoryStream copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    return copy.ToArray();
                }
            }
        }

        public void ReplaceImage(byte[] data)
        {
            // Only this slide's relationship gets the new bytes, so other slides or shapes that
            // use the same image through their own relationships keep the old one; in Aspose the
            // image belongs to the presentation's images, so every shape using it changes.
            Put(slide, id, data);
        }

        // The bytes become the JPEG image part under that relationship id of the slide.
        internal static void Put(SlidePart slide, string id, byte[] data)
        {
            slide.DeletePart(id);
            using (MemoryStream stream = new MemoryStream(data))
            {
                // The new part is always typed as JPEG, whatever format the bytes hold, where
                // Aspose keeps the format of the image it is given.
                slide.AddImagePart(ImagePartType.Jpeg, id).FeedData(stream);
            }
        }
    }

    public class SlideCollection : IEnumerable<Slide>
    {
        private readonly PresentationPart part;

        internal SlideCollection(PresentationPart part)
        {
            this.part = part;
        }

        private List<P.SlideId> Ids
        {
            get { return part.Presentation.SlideIdList?.Elements<P.SlideId>().ToList() ?? new List<P.SlideId>(); }
        }

        public int Count
        {
            get { return Ids.Count; }
        }

        public Slide this[int index]
        {
            get { return new Slide((SlidePart)part.GetPartById(Ids[index].RelationshipId)); }
        }

        // The slide's XML and images copied into a new slide at the end, on the layout of the same name, else the first.
        public Slide AddClone(Slide source)
        {
            SlidePart clone = part.AddNewPart<SlidePart>();
            using (Stream stream = source.Part.GetStream())
            {
                clone.FeedData(stream);
            }
            // Only image parts follow the clone, so charts, media, notes or other parts that the
            // copied XML names are not brought along, though Aspose's AddClone carries them into
            // the new slide.
            foreach (IdPartPair pair in source.Part.Parts.Where(pair => pair.OpenXmlPart is ImagePart))
            {
                using (Stream stream = pair.OpenXmlPart.GetStream())
                {
                    clone.AddImagePart(pair.OpenXmlPart.ContentType, pair.RelationshipId).FeedData(stream);
                }
            }
            string layoutName = source.Part.SlideLayoutPart?.SlideLayout.CommonSlideData?.Name?.Value;
            List<SlideLayoutPart> layouts = part.SlideMasterParts.SelectMany(master => master.SlideLayoutParts).ToList();
            clone.AddPart(layouts.FirstOrDefault(layout => layout.SlideLayout.CommonSlideData?.Name?.Value == layoutName) ?? layouts[0]);
            P.SlideIdList list = part.Presentation.SlideIdList ?? part.Presentation.InsertAfter(new P.SlideIdList(), part.Presentation.SlideMasterIdList);
            uint id = list.Elements<P.SlideId>().Select(slide => slide.Id.Value).DefaultIfEmpty(255u).Max() + 1;
            list.Append(new P.SlideId { Id = id, RelationshipId = part.GetIdOfPart(clone) });
            return new Slide(clone);
        }

        public IEnumerator<Slide> GetEnumerator()
        {
            return Enumerable.Range(0, Count).Select(index => this[index]).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Slide
    {
        internal readonly SlidePart Part;

        internal Slide(SlidePart part)
        {
            Part = part;
        }

        // The shape tree's pictures (p:pic, a PictureFrame) and shapes (p:sp, an AutoShape), the ones that Compress reads.
        public List<Shape> Shapes
        {
            get
            {
                List<Shape> shapes = new List<Shape>();
                // Only the shape tree's direct p:pic and p:sp children are listed, so group shapes
                // with what they hold, connectors and graphic frames are left out, though Aspose's
                // Shapes includes every one of them.
                foreach (OpenXmlElement element in Part.Slide.CommonSlideData.ShapeTree.ChildElements)
                {
                    if (element is P.Picture)
                    {
                        shapes.Add(new PictureFrame(Part, (P.Picture)element));
                    }
                    else if (element is P.Shape)
                    {
                        shapes.Add(new AutoShape(Part, element));
                    }
                }
                return shapes;
            }
        }
    }

    public class Shape
    {
        internal Shape(SlidePart slide, OpenXmlElement element)
        {
            FillFormat = new FillFormat(new Picture(slide, element.GetFirstChild<P.ShapeProperties>()?.GetFirstChild<A.BlipFill>()?.Blip));
        }

        public FillFormat FillFormat { get; }
    }

    public class AutoShape : Shape
    {
        internal AutoShape(SlidePart slide, OpenXmlElement element) : base(slide, element)
        {
        }
    }

    public class PictureFrame : Shape, IPictureFrame
    {
        internal PictureFrame(SlidePart slide, P.Picture element) : base(slide, element)
        {
            PictureFormat = new PictureFillFormat(new Picture(slide, element.BlipFill?.Blip));
        }

        public PictureFillFormat PictureFormat { get; }
    }

    public class FillFormat
    {
        internal FillFormat(Picture picture)
        {
            PictureFillFormat = new PictureFillFormat(picture);
        }

        public FillType FillType
        {
            // Any fill other than a picture, solid, gradient or pattern alike, reports NotDefined
            // here, where Aspose reports the fill's own type.
            get { return PictureFillFormat.Picture.Blip != null ? FillType.Picture : FillType.NotDefined; }
        }

        public PictureFillFormat PictureFillFormat { get; }
    }

    public class PictureFillFormat
    {
        internal PictureFillFormat(Picture picture)
        {
            Picture = picture;
        }

        public Picture Picture { get; }
    }

    // The picture that a blip embeds.
    public class Picture
    {
        private readonly SlidePart slide;
        internal readonly A.Blip Blip;

        internal Picture(SlidePart slide, A.Blip blip)
        {
            this.slide = slide;
            Blip = blip;
        }

        public IPPImage Image
        {
            get { return new PPImage(slide, Blip.Embed.Value, null); }
            set { PPImage.Put(slide, Blip.Embed.Value, value.BinaryData); }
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
        // Drops the masters none of whose layouts a slide uses.
        public static void RemoveUnusedMasterSlides(Presentation presentation)
        {
            PresentationPart part = presentation.Part;
            HashSet<SlideLayoutPart> used = UsedLayouts(part);
            foreach (SlideMasterPart master in part.SlideMasterParts.Where(master => !master.SlideLayoutParts.Any(used.Contains)).ToList())
            {
                string id = part.GetIdOfPart(master);
                part.Presentation.SlideMasterIdList.Elements<P.SlideMasterId>().First(masterId => masterId.RelationshipId == id).Remove();
                part.DeletePart(master);
            }
        }

        // Drops the layouts that no slide uses.
        public static void RemoveUnusedLayoutSlides(Presentation presentation)
        {
            PresentationPart part = presentation.Part;
            HashSet<SlideLayoutPart> used = UsedLayouts(part);
            foreach (SlideMasterPart master in part.SlideMasterParts)
            {
                foreach (SlideLayoutPart layout in master.SlideLayoutParts.Where(layout => !used.Contains(layout)).ToList())
                {
                    string id = master.GetIdOfPart(layout);
                    master.SlideMaster.SlideLayoutIdList.Elements<P.SlideLayoutId>().First(layoutId => layoutId.RelationshipId == id).Remove();
                    master.DeletePart(layout);
                }
            }
        }

        private static HashSet<SlideLayoutPart> UsedLayouts(PresentationPart part)
        {
            return part.SlideParts.Select(slide => slide.SlideLayoutPart).ToHashSet();
        }
    }
}
