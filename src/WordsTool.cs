/*
 * Aspose.Words tool that converts word-processing documents to the binary .doc format and appends
 * one document to another for the merge chain. Each result is judged by file size, and a failed
 * merge removes its partial output.
 */
using System;
using System.IO;
using Aspose.Words;

namespace OfficeTools
{
    internal class WordsTool : ToolBase
    {
        public Aspose.Words.License license;
        public override void InitLicense()
        {
            license = new Aspose.Words.License();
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
                Document doc = new Document(info.inFile);
                // The save format is fixed to Doc, whatever extension outFile carries.
                doc.Save(info.outFile,SaveFormat.Doc);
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

        public override bool Merge(string strDest, string strSource, string strOutFile)
        {
            try
            {
                Document doc = new Document(strDest);
                // The appended document keeps its own formatting instead of taking the
                // destination's styles.
                doc.AppendDocument(new Document(strSource), ImportFormatMode.KeepSourceFormatting);
                doc.Save(strOutFile);
            }
            catch (Exception)
            {
                // Deleting here makes the size check below see 0 after a failed save, so the
                // method returns false instead of keeping a partial file.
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
    }
}
