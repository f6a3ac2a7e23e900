/*
 * Aspose.Slides tool that renders presentations to PDF, appends slides from one presentation to
 * another, and compresses presentations by re-encoding images as JPEG. Compress walks each slide's
 * shapes and routes picture frames and picture-filled shapes to one of two CompressImage
 * overloads. It then removes unused masters and layouts and saves in a format picked from
 * outFile's extension.
 */
using System;
using System.IO;
using Aspose.Slides;
using Aspose.Slides.Export;
using Aspose.Slides.LowCode;

namespace OfficeTools
{
    class PPTTool : ToolBase
    {
        public Aspose.Slides.License license;

        public override void InitLicense()
        {
            license = new Aspose.Slides.License();
            if (streamLic != null)
            {
                license.SetLicense(streamLic);
            }
            else
            {
                license.SetLicense(strLicFileName);
            }

        }

        public override int Convert(CmdInfo info)
        {
            try
            {
                using Presentation pres = new Presentation(info.inFile);
                // Always writes PDF, whatever extension outFile has.
                pres.Save(info.outFile, SaveFormat.Pdf);
            }
            catch (Exception)
            {
                return (int)ERROR_CODE.CAN_NOT_COVERT_FILE;
            }
            if (GetFileSize(info.outFile) <= 0)
            {
                return (int)ERROR_CODE.SAVE_FAIL;
            }
            return (int)ERROR_CODE.SUCCESS;
        }


        /// <summary>
        /// Clones every slide of strSource onto the end of strDest and saves to strOutFile, as .ppt
        /// only for a .ppt extension and as .pptx otherwise. Any exception deletes the partial
        /// file, and an empty or missing result returns false. The using declarations dispose both
        /// presentations when the try block ends.
        /// </summary>
        public override bool Merge(string strDest, string strSource, string strOutFile)
        {
            try
            {
                using Presentation dest = new Presentation(strDest);
                using Presentation source = new Presentation(strSource);
                int nCount = source.Slides.Count;

                for (int j = 0; j < nCount; j++)
                {
                    dest.Slides.AddClone(source.Slides[j]);
                }
                string strExt = Path.GetExtension(strOutFile).ToLower();
                dest.Save(strOutFile, strExt==".ppt"?SaveFormat.Ppt:SaveFormat.Pptx);

            }
            catch (Exception)
            {
                File.Delete(strOutFile);
            }
            bool bRet = true;
            if (GetFileSize(strOutFile) == 0)
            {
                File.Delete(strOutFile);
                bRet = false;
            }
            return bRet;
        }


        /// <summary>
        /// Decodes image's bytes with GDI+, re-encodes them as JPEG at compressionLevel, and
        /// replaces the frame's picture data in place, so the frame keeps the same image object.
        /// Compress passes the frame's own picture as image.
        /// </summary>
        public void CompressImage(Aspose.Slides.IPictureFrame pictureFrame, IPPImage image, int compressionLevel)
        {
            using (MemoryStream ms = new MemoryStream(image.BinaryData))
            {
                System.Drawing.Imaging.ImageCodecInfo jpgEncoder = GetEncoderInfo("image/jpeg");
                if (jpgEncoder == null)
                {
                    throw new Exception("JPEG codec not found");
                }
                System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters(1);
                encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, compressionLevel);
               
                using (System.Drawing.Bitmap tempBitmap = new System.Drawing.Bitmap(ms))
                {
                    using (MemoryStream tempStream = new MemoryStream())
                    {
                        tempBitmap.Save(tempStream, jpgEncoder, encoderParams);
                        pictureFrame.PictureFormat.Picture.Image.ReplaceImage(tempStream.ToArray());
                    }
                }
            }
        }


        /// <summary>
        /// Re-encodes like the overload above, but adds the result as a new image in the
        /// presentation's collection and returns it, leaving the original untouched. The caller
        /// must assign the returned image to the shape.
        /// </summary>
        public IPPImage CompressImage(IPPImage image, long compressionLevel,Presentation presentation)
        {
            System.Drawing.Imaging.ImageCodecInfo jpgEncoder = GetEncoderInfo("image/jpeg");
            if (jpgEncoder == null)
            {
                throw new Exception("JPEG codec not found");
            }
            System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters(1);
            encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, compressionLevel);
            using (MemoryStream ms = new MemoryStream(image.BinaryData))
            {
                using (System.Drawing.Bitmap tempBitmap = new System.Drawing.Bitmap(ms))
                {
                    using ( MemoryStream tempStream = new MemoryStream())
                    {
                        tempBitmap.Save(tempStream, jpgEncoder, encoderParams);
                        return presentation.Images.AddImage(tempStream.ToArray()); 
                    }

                }
            }
        }

        /// <summary>
        /// Returns SUCCESS once the save completes, without checking output size; any exception
        /// during load, re-encoding or save gives CAN_NOT_COVERT_FILE.
        /// </summary>
        public override int Compress(CmdInfo info)
        {
            try
            {
                using Presentation pres = new Presentation(info.inFile);
                // Only shapes listed directly on each slide are visited, and shapes of other types
                // keep their images.
                foreach (var slide in pres.Slides)
                {
                    foreach (var shape in slide.Shapes)
                    {
                        // Picture frames have their image replaced in place, while auto shapes
                        // with a picture fill get a newly added image assigned to the fill.
                        if (shape is Aspose.Slides.PictureFrame)
                        {
                            Aspose.Slides.IPictureFrame picFrame = (Aspose.Slides.IPictureFrame)shape;
                            IPPImage img = picFrame.PictureFormat.Picture.Image;
                            // cpQuality is used directly as JPEG quality, so its default of 0
                            // gives the lowest quality.
                            CompressImage(picFrame, img, info.cpQuality);
                        }
                        else if (shape is Aspose.Slides.AutoShape)
                        {
                            if (shape.FillFormat.FillType == FillType.Picture)
                            {
                                IPPImage fillImg= shape.FillFormat.PictureFillFormat.Picture.Image;
                                var newImg = CompressImage(fillImg, info.cpQuality, pres);
                                shape.FillFormat.PictureFillFormat.Picture.Image = newImg;
                            }
                        }
                    }
                }
                // Masters and layouts that no slide uses are dropped before saving to reduce size.
                Aspose.Slides.LowCode.Compress.RemoveUnusedMasterSlides(pres);
                Aspose.Slides.LowCode.Compress.RemoveUnusedLayoutSlides(pres);
                string strFileExt = Path.GetExtension(info.outFile);
                strFileExt = strFileExt.ToLower();
                // Only seven output extensions are accepted. Others, such as .ppsx or .odp, return
                // NOT_SUPPORT_CONVERT after the images have been re-encoded, and nothing is saved.
                if (strFileExt == ".ppt")
                {
                    pres.Save(info.outFile, SaveFormat.Ppt);
                }
                else if (strFileExt == ".pptx")
                {
                    pres.Save(info.outFile, SaveFormat.Pptx);
                }
                else if (strFileExt == ".ppsm")
                {
                    pres.Save(info.outFile, SaveFormat.Ppsm);
                }
                else if (strFileExt == ".pptm")
                {
                    pres.Save(info.outFile, SaveFormat.Pptm);
                }
                else if (strFileExt == ".potm")
                {
                    pres.Save(info.outFile, SaveFormat.Potm);
                }
                else if (strFileExt == ".potx")
                {
                    pres.Save(info.outFile, SaveFormat.Potx);
                }
                else if (strFileExt == ".pps")
                {
                    pres.Save(info.outFile, SaveFormat.Pps);
                }
                else
                {
                    return (int)ERROR_CODE.NOT_SUPPORT_CONVERT;
                }

            }
            catch (Exception)
            {
                return (int)ERROR_CODE.CAN_NOT_COVERT_FILE;
            }
            return (int)ERROR_CODE.SUCCESS;
        }
    }
}
