/*
 * Base tool that holds the license source for all format tools and supplies fallback results.
 * Factory returns it directly for unrecognized extensions, so each virtual here defines what the
 * caller sees for an unsupported format. Subclasses override InitLicense and the operations they
 * support, and reuse GetEncoderInfo and GetFileSize.
 */
using System;
using System.IO;
using Aspose.Pdf;

namespace OfficeTools
{
    class ToolBase
    {
        public System.IO.Stream streamLic = null;

        // or you can use the license file name.
        public string strLicFileName;

        /// <summary>
        /// Builds a per-instance in-memory license stream from the embedded text. Because streamLic
        /// is set unconditionally here, subclass InitLicense methods fall back to the file name
        /// only if a caller clears streamLic first.
        /// </summary>
        public ToolBase()
        {
            string strLicense = @"YOUR_ASPOSE_LICENSE_XML";
            var bytes = System.Text.Encoding.ASCII.GetBytes(strLicense);
            streamLic = new MemoryStream(bytes);
            strLicFileName = @"D:\winDownload\Aspose.PDF.Cpp.21.5\example\data\Aspose.Total.Product.Family.lic";
        }

        public virtual void InitLicense()
        {
        }

        public virtual int Convert(CmdInfo info)
        {
            return (int)ERROR_CODE.NOT_SUPPORT_CONVERT;
        }

        public virtual int Compress(CmdInfo info)
        {
            return (int)ERROR_CODE.NOT_SUPPORT_CONVERT;
        }

        public virtual bool Merge(string strDest, string strSource, string strOutFile)
        {
            return false;
        }

        /// <summary>
        /// Reports success by default, so only PDFTool can report a wrong password.
        /// </summary>
        public virtual int CheckPwd(string strFile,string strPwd)
        {
            return (int)ERROR_CODE.SUCCESS;
        }

        /// <summary>
        /// Searches the installed GDI+ encoders for an exact MIME type match and returns null when
        /// none is found; the image compressors throw in that case.
        /// </summary>
        public System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            System.Drawing.Imaging.ImageCodecInfo[] encoders;
            encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            foreach (System.Drawing.Imaging.ImageCodecInfo encoder in encoders)
            {
                if (encoder.MimeType == mimeType)
                {
                    return encoder;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the file's length, or 0 for an empty, missing or unreadable file, so callers use
        /// a single "&gt; 0" test to decide whether output was written.
        /// </summary>
        public long GetFileSize(string strFile)
        {
            long nLen = 0;
            try
            {
                FileInfo fileInfo = new FileInfo(strFile);
                if (fileInfo.Length > 0)
                {
                    nLen = fileInfo.Length;
                }
            }
            catch (Exception)
            {
            }

            return nLen;
        }


    }
}
