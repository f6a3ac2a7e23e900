/*
 * Aspose.Cells tool that renders spreadsheets to PDF, appends worksheets from one workbook to
 * another, and shrinks workbooks by re-encoding embedded pictures. Each method opens its files
 * fresh and reports failure through an ERROR_CODE or false. The base size check decides whether
 * output was written.
 */
using System;
using Aspose.Cells;
using System.IO;
using System.Drawing;

namespace OfficeTools
{
    class ExcelTool : ToolBase
    {
        public Aspose.Cells.License license;

        public override void InitLicense()
        {
            license = new License();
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
                Workbook excel = new Workbook(info.inFile);
                // Output is always PDF, whatever extension outFile has.
                excel.Save(info.outFile, SaveFormat.Pdf);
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
        /// Appends copies of every worksheet in strSource after the existing sheets of strDest and
        /// saves the result to strOutFile. Any exception removes the partial file, and the size
        /// check then yields false.
        /// </summary>
        public override bool Merge(string strDest, string strSource, string strOutFile)
        {
            try
            {
                Workbook dest = new Workbook(strDest);
                WorksheetCollection sourceSheets = new Workbook(strSource).Worksheets;
                WorksheetCollection sheets = dest.Worksheets;
                int iOriginalCount = dest.Worksheets.Count;
                int nCount = sourceSheets.Count;
                for (int j = 0; j < nCount; j++)
                {
                    // Names continue the destination's count: with 2 existing sheets and 3 source
                    // sheets the new ones are xSheet_3, xSheet_4 and xSheet_5, and source sheet
                    // names are not kept.
                    string name = "xSheet_" + (iOriginalCount + j + 1);
                    Worksheet sh = sheets.Add(name);
                    // An empty sheet is added first and then filled, since Copy replaces an
                    // existing sheet's contents.
                    sh.Copy(sourceSheets[j]);
                }
                string strExt = Path.GetExtension(strOutFile).ToLower();
                // Only .xlsx keeps the OOXML format; any other extension, such as .xlsm or .ods,
                // is written as Excel 97-2003.
                dest.Save(strOutFile, strExt == ".xlsx" ? SaveFormat.Xlsx:SaveFormat.Excel97To2003);

            }
            catch (Exception)
            {
                File.Delete(strOutFile);
            }
            bool bRet = true;
            if (GetFileSize(strOutFile)==0)
            {
                File.Delete(strOutFile);
                bRet = false;
            }
            return bRet;
        }

        public override int Compress(CmdInfo info)
        {
            try
            {
                Workbook workbook = new Workbook(info.inFile);
                // 遍历每个工作表中的图片
                foreach (Worksheet worksheet in workbook.Worksheets)
                {
                    foreach (Aspose.Cells.Drawing.Picture pic in worksheet.Pictures)
                    {
                        // Each picture is decoded with GDI+ and re-encoded as JPEG into this
                        // buffer, and the buffer then replaces the picture's data. Every picture
                        // therefore ends up JPEG, whatever its original format.
                        using (MemoryStream msPicture = new MemoryStream())
                        {
                            System.Drawing.Imaging.ImageCodecInfo jpgEncoder = GetEncoderInfo("image/jpeg");
                            if (jpgEncoder == null)
                            {
                                throw new Exception("JPEG codec not found");
                            }
                            System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters(1);
                            // cpQuality is passed straight through, so its default of 0 produces
                            // the lowest JPEG quality.
                            encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, info.cpQuality);

                            using (System.Drawing.Image imgs = Image.FromStream(new MemoryStream(pic.Data)))
                            {                                  
                                imgs.Save(msPicture, jpgEncoder,encoderParams);
                            }
                            pic.Data = msPicture.ToArray();
                        }                      
                    }
                }
                // Unreferenced styles are dropped to cut size before saving. No size check
                // follows, so success means only that no exception occurred.
                workbook.RemoveUnusedStyles();
                workbook.Save(info.outFile);
            }
            catch (Exception)
            {
                return (int)ERROR_CODE.CAN_NOT_COVERT_FILE;
            }
            return (int)ERROR_CODE.SUCCESS;
        }
    }
}
