/*
 * Aspose.Pdf tool that converts PDF or OXPS input to other formats, converts to and from PDF/A,
 * and merges PDFs. It also checks passwords and compresses. Plain conversions of multi-page
 * documents are split into page chunks, and each chunk is converted on its own into a temp file.
 * The results are merged back with the tool Factory picks for the output extension, then moved to
 * outFile. Temp files from splitting and converting are deleted along the way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Pdf;


namespace OfficeTools
{
    class PDFTool : ToolBase
    {
        public Aspose.Pdf.License license;

        public override void InitLicense()
        {
            license = new Aspose.Pdf.License();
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
            // The input extension decides the loader: .oxps is read as XPS, anything else as PDF
            // opened with pwd. Load exceptions are not caught here and reach Main.
            string strFileExt = Path.GetExtension(info.inFile);
            strFileExt = strFileExt.ToLower();
            Document doc;
            if (strFileExt == ".oxps")
            {
                XpsLoadOptions options = new XpsLoadOptions();
                doc = new Document(info.inFile, options);
            }
            else
            {
                doc = new Document(info.inFile, info.pwd);
            }


            // P2A converts to the PDF/A level given by pdfFormat. Objects that cannot comply are
            // deleted and reported in a log next to outFile, and that log is removed after saving.
            if (info.type == "P2A")
            {
                string strLogFile = info.outFile + "_log.xml";
                doc.Convert(strLogFile, (PdfFormat)info.pdfFormat, ConvertErrorAction.Delete);
                doc.Save(info.outFile);
                File.Delete(strLogFile);
            }
            else if (info.type == "A2P")
            {
                // A2P strips PDF/A compliance data and saves a plain PDF.
                doc.RemovePdfaCompliance();
                doc.Save(info.outFile);
            }
            else
            {
                // Any other type value is read as pages per chunk; a non-numeric value fails to
                // parse and leaves 0.
                int nPageCount = doc.Pages.Count;
                int nSplitCount = 0;
                if (info.type != null && info.type.Length > 0)
                {
                    try
                    {
                        nSplitCount = Int32.Parse(info.type);
                    }
                    catch (Exception)
                    {
                    }
                }
                // When no chunk size was given, or it exceeds the page count, a multi-page request
                // without a window handle gets one by page count. Up to 20 pages gives 1, 21 to 30
                // gives 2, 31 to 51 gives 3, and beyond that a tenth of the count, such as 12 for
                // 120 pages. Requests with a handle, and single-page documents, are converted
                // whole.
                if (nSplitCount == 0 || nPageCount < nSplitCount)
                {
                    if (info.call == 0 && nPageCount > 1)
                    {
                        if (nPageCount <= 20)
                        {
                            nSplitCount = 1;
                        }
                        else if (nPageCount > 20 && nPageCount <= 30)
                        {
                            nSplitCount = 2;
                        }
                        else if (nPageCount > 30 && nPageCount <= 51)
                        {
                            nSplitCount = 3;
                        }
                        else
                        {
                            nSplitCount = nPageCount / 10;
                        }
                    }
                    else
                    {
                        return ConvertEx(doc, info.outFile);
                    }

                }
                List<string> filelist = new List<string>();
                // Each chunk is saved as its own temp PDF and listed in filelist in page order.
                SplitPdf(doc, nSplitCount, filelist);
                string strOutFileExt = Path.GetExtension(info.outFile);
                List<string> tmpList = new List<string>();
                foreach (var item in filelist)
                {
                    Document document = new Document(item);
                    string outFile = Path.GetTempPath() + Path.GetRandomFileName() + strOutFileExt;
                    // Chunks that fail to convert are left out of tmpList, so their pages are
                    // missing from the result instead of failing the whole call.
                    if (ConvertEx(document, outFile) == (int)ERROR_CODE.SUCCESS)
                    {
                        tmpList.Add(outFile);
                    }
                }

                // Chunk PDFs are removed once every chunk has been tried.
                foreach (var item in filelist)
                {
                    File.Delete(item);
                }
                if (tmpList.Count == 0)
                {
                    return (int)ERROR_CODE.CONVERT_FAIL;
                }
                // The merge tool follows the output extension, for example WordsTool for .docx and
                // PPTTool for .pptx. Factory compares case-sensitively, hence ToLower here.
                ToolBase tool = Factory.GetTool(strOutFileExt.ToLower());
                string strSource = tmpList[0];
                for (int i = 1; i < tmpList.Count; i++)
                {
                    string strOut = Path.GetTempPath() + Path.GetRandomFileName() + strOutFileExt;
                    // A failed step deletes its partial output and keeps strSource, so that chunk
                    // is dropped and the chain continues from the last good result.
                    if (tool.Merge(strSource, tmpList[i], strOut))
                    {
                        strSource = strOut;
                    }
                    else
                    {
                        File.Delete(strOut);
                    }

                }
                // Removes per-chunk outputs except one that became the final result, which happens
                // when only one chunk converted or every merge failed.
                foreach (var str in tmpList)
                {
                    if (str != strSource)
                    {
                        File.Delete(str);
                    }
                }


                // Any existing outFile is replaced; if the move leaves nothing at outFile, a copy
                // is tried instead.
                if (GetFileSize(strSource) > 0)
                {
                    File.Delete(info.outFile);
                    File.Move(strSource, info.outFile);
                    if (!File.Exists(info.outFile))
                    {
                        File.Copy(strSource, info.outFile, true);
                        File.Delete(strSource);
                    }
                }
            }

            // Every branch ends with this size check, so an empty or missing outFile reports
            // CONVERT_FAIL.
            if (GetFileSize(info.outFile) <= 0)
            {
                return (int)ERROR_CODE.CONVERT_FAIL;
            }

            return (int)ERROR_CODE.SUCCESS;
        }

        /// <summary>
        /// Saves doc in the format chosen by the lowercased output extension. Unknown extensions
        /// give OUTPUT_NOT_SUPPORT without writing, and save exceptions give CAN_NOT_COVERT_FILE.
        /// An empty file is deleted and reported as SAVE_FAIL.
        /// </summary>
        public int ConvertEx(Document doc, string strOutFile)
        {
            string strOutExt = Path.GetExtension(strOutFile);
            strOutExt = strOutExt.ToLower();
            try
            {
                // Word output is tried first with textbox recognition, with errors swallowed. If
                // that leaves no file, the save is repeated with default options, and an exception
                // there reaches the outer catch.
                if (strOutExt == ".doc" || strOutExt == ".docx")
                {
                    try
                    {
                        DocSaveOptions opt = new DocSaveOptions();
                        opt.Format = strOutExt == ".docx" ? DocSaveOptions.DocFormat.DocX : DocSaveOptions.DocFormat.Doc;
                        opt.Mode = DocSaveOptions.RecognitionMode.Textbox;
                        doc.Save(strOutFile, opt);
                    }
                    catch (Exception)
                    {
                    }
                    if (GetFileSize(strOutFile) == 0)
                    {
                        DocSaveOptions opt = new DocSaveOptions();
                        opt.Format = strOutExt == ".docx" ? DocSaveOptions.DocFormat.DocX : DocSaveOptions.DocFormat.Doc;

                        doc.Save(strOutFile, opt);
                    }
                }
                else if (strOutExt == ".pptx")
                {
                    doc.Save(strOutFile, SaveFormat.Pptx);
                }
                else if (strOutExt == ".xlsx")
                {
                    doc.Save(strOutFile, SaveFormat.Excel);
                }
                else if (strOutExt == ".html")
                {
                    doc.Save(strOutFile, SaveFormat.Html);
                }
                else if (strOutExt == ".epub")
                {
                    doc.Save(strOutFile, SaveFormat.Epub);
                }
                else if (strOutExt == ".oxps")
                {
                    doc.Save(strOutFile, SaveFormat.Xps);
                }
                else if (strOutExt == ".pdf")
                {
                    doc.Save(strOutFile, SaveFormat.Pdf);
                }
                else
                {
                    return (int)ERROR_CODE.OUTPUT_NOT_SUPPORT;
                }
            }
            catch (Exception)
            {
                return (int)ERROR_CODE.CAN_NOT_COVERT_FILE;
            }
            if (GetFileSize(strOutFile) == 0)
            {
                File.Delete(strOutFile);
                return (int)ERROR_CODE.SAVE_FAIL;
            }
            return (int)ERROR_CODE.SUCCESS;
        }

        /// <summary>
        /// Appends every page of strSource to the document loaded from strDest and saves to
        /// strOutFile. Pages is 1-based, hence the loop from 1 to Count. Success is judged only by
        /// output size.
        /// </summary>
        public override bool Merge(string strDest, string strSource, string strOutFile)
        {
            try
            {
                Document pdfDocument1 = new Document(strDest);
                Document pdfDocument2 = new Document(strSource);
                int nCount = pdfDocument2.Pages.Count;
                for (int i = 1; i <= nCount; i++)
                {
                    pdfDocument1.Pages.Add(pdfDocument2.Pages[i]);
                }
                pdfDocument1.Save(strOutFile);
            }
            catch (Exception)
            {
                File.Delete(strOutFile);
            }
            return GetFileSize(strOutFile) > 0;
        }

        /// <summary>
        /// Only an exception whose type is named InvalidPasswordException reports a wrong password;
        /// any other load failure, such as a missing file, still returns SUCCESS.
        /// </summary>
        public override int CheckPwd(string strFile, string strPwd)
        {
            try
            {
                Document doc = new Document(strFile, strPwd);
            }
            catch (Exception ex)
            {
                if (ex.GetType().Name == "InvalidPasswordException")
                {
                    return (int)ERROR_CODE.INVALID_INPUT_PASSWORD;
                }
            }
            return (int)ERROR_CODE.SUCCESS;
        }


        /// <summary>
        /// Splits doc into consecutive chunks of nSubCount pages, each saved as its own temp PDF
        /// and appended to listFiles, which the caller deletes. With 7 pages and nSubCount 3 it
        /// writes chunks of 3, 3 and 1 pages, because the last page always closes a chunk.
        /// </summary>
        public void SplitPdf(Document doc, int nSubCount,List<string> listFiles)
        {
            int nCurrentPage = 1;
            int nPageCount = doc.Pages.Count;
            Document subDoc = new Document();
            for (int i = 1; i <= nPageCount; i++)
            {
                try
                {
                    subDoc.Pages.Add(doc.Pages[i]);
                    // nCurrentPage is compared before it counts up, so the test sees the chunk
                    // size including the page just added and closes the chunk at exactly nSubCount
                    // pages.
                    if (nCurrentPage++ == nSubCount || i == nPageCount)
                    {
                        // save the temp pdf file.
                        String targetFileName = System.IO.Path.GetTempFileName();
                        subDoc.Save(targetFileName);
                        listFiles.Add(targetFileName);
                        // Clearing the pages lets the same subDoc be reused for the next chunk.
                        subDoc.Pages.Delete();
                        nCurrentPage = 1;
                    }
                }
                catch (Exception)
                {
                    // A failure drops the pages gathered for the current chunk and starts a new
                    // one, so those pages reach no output file.
                    subDoc.Pages.Delete();
                    nCurrentPage = 1;
                }        
            }
        }

        /// <summary>
        /// Optimizes a PDF into outFile according to info's compression fields. It returns SUCCESS
        /// only if outFile ends up non-empty.
        /// </summary>
        public override int Compress(CmdInfo info)
        {
            string strTempIn = "";
            try
            {
                Document doc = new Document(info.inFile, info.pwd);
                // A non-empty pwd means the file is decrypted and round-tripped through outFile
                // plus .temp.pdf, so optimization runs on an unencrypted copy. That temp file is
                // removed on both success and failure.
                if (info.pwd.Length > 0)
                {
                    doc.Decrypt();
                    strTempIn = info.outFile;
                    strTempIn += ".temp.pdf";
                    doc.Save(strTempIn);
                    doc=new Document(strTempIn);
                }

                Aspose.Pdf.Optimization.OptimizationOptions oo = new Aspose.Pdf.Optimization.OptimizationOptions();
                // Mixed image compression is always selected; quality and resizing apply only when
                // cpQuality or cpDpi is above 0.
                oo.ImageCompressionOptions.Version = Aspose.Pdf.Optimization.ImageCompressionVersion.Mixed;

                if (info.cpQuality > 0)
                {
                    oo.ImageCompressionOptions.CompressImages = true;
                    oo.ImageCompressionOptions.ImageQuality = info.cpQuality;
                }
                if (info.cpDpi > 0)
                {
                    oo.ImageCompressionOptions.ResizeImages = true;
                    oo.ImageCompressionOptions.MaxResolution = info.cpDpi;
                }
                // cpDecode switches image encoding to Flate.
                if (info.cpDecode)
                {
                    oo.ImageCompressionOptions.Encoding = Aspose.Pdf.Optimization.ImageEncoding.Flate;
                }
                if (info.cpRuo)
                {
                    //压缩未引用或无效的对象
                    oo.RemoveUnusedObjects = true;
                }
                if (info.cpRus)
                {
                    //移除未使用的流
                    oo.RemoveUnusedStreams = true;
                }
                if (info.cpLds)
                {
                    //压缩重复的流
                    oo.LinkDuplcateStreams = true;
                }
                if (info.cpArpc)
                {
                    //重拷贝页面内容
                    oo.AllowReusePageContent = true;
                }
                if (info.cpUf)
                {
                    //未嵌入字体
                    oo.UnembedFonts = true;
                }

                // Flattening turns each annotation, and below each form field, into fixed page
                // content.
                if (info.cpAnts)
                {
                    foreach (Page page in doc.Pages)
                    {
                        foreach (Aspose.Pdf.Annotations.Annotation an in page.Annotations)
                        {
                             an.Flatten();
                        }
                    }
                }
                if (info.cpForms)
                {
                    if (doc.Form.Fields.Length > 0)
                    {
                        foreach (var fi in doc.Form.Fields)
                        {
                            fi.Flatten();
                        }
                    }
                }
                doc.OptimizeResources(oo);
                doc.Save(info.outFile);
            }
            catch (Exception ex)
            {
                if (strTempIn.Length > 0 && File.Exists(strTempIn))
                {
                    File.Delete(strTempIn);
                }
                // A wrong password is reported separately; every other failure becomes
                // CAN_NOT_COVERT_FILE.
                if (ex.GetType().Name=="InvalidPasswordException")
                {
                    return (int)ERROR_CODE.INVALID_INPUT_PASSWORD;
                }                
                return (int)ERROR_CODE.CAN_NOT_COVERT_FILE;
            }
            if (strTempIn.Length > 0 && File.Exists(strTempIn))
            {
                File.Delete(strTempIn);
            }
            return GetFileSize(info.outFile) > 0 ? (int)ERROR_CODE.SUCCESS : (int)ERROR_CODE.SAVE_FAIL;
        }
    }
}
