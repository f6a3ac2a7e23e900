/*
 * Command-line entry point that reads a JSON request from the process command line and verifies
 * its MD5 signature against the input file. It then dispatches to merge, compress, password-check
 * or convert. Tools are chosen through Factory by the input file's extension, and each operation's
 * integer result becomes the process exit code. When a window handle is supplied, a watcher thread
 * ends the process if that window disappears.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;


namespace OfficeTools
{
    static class Program
    {
        /// <summary>
        /// Returns the MD5 of the UTF-8 bytes as uppercase hex with no separators; CheckSign
        /// lowercases it before comparing.
        /// </summary>
        static public string GetMD5Hash(string strSource)
        {
            byte[] SourceByte = Encoding.UTF8.GetBytes(strSource);
            MD5 md5 = new MD5CryptoServiceProvider();
            return BitConverter.ToString(md5.ComputeHash(SourceByte)).Replace("-", "");
        }

        /// <summary>
        /// Streams the whole file through MD5 and returns 32 lowercase hex characters, the same
        /// form CheckSign expects in the key field. Any failure, such as a missing file, is
        /// rethrown with the original message appended.
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                FileStream file = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }

        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);
       
       /// <summary>
       /// A request passes only when key equals the input file's MD5 and sign equals a lowercase
       /// MD5 over one string. That string is inFile, outFile, time, call and key concatenated in
       /// that order, followed by a fixed salt. Changing these fields, their order or their text
       /// form breaks every caller's signature. A null key throws, and Main turns that into
       /// CAN_NOT_COVERT_FILE.
       /// </summary>
       static public bool CheckSign(CmdInfo cmdInfo)
        {
            if (cmdInfo.key.Length<=0)
            {
                return false;
            }
            string strFileSign = GetMD5HashFromFile(cmdInfo.inFile);
            if (strFileSign != cmdInfo.key)
            {
                return false;
            }
            string strOrder = cmdInfo.inFile + cmdInfo.outFile;
            strOrder += cmdInfo.time.ToString();
            strOrder += cmdInfo.call.ToString();
            strOrder += cmdInfo.key;
            if (GetMD5Hash(strOrder + "YOUR_SIGN_SALT").ToLower() != cmdInfo.sign)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Reads a JSON file whose filelist names the documents to join and folds them left to
        /// right through one tool's Merge. Example with [a.docx, b.docx, c.docx]: a+b is written to
        /// b.docx.docx, that plus c to c.docx.docx, then b.docx.docx is deleted and c.docx.docx is
        /// moved to outFile. Fewer than two files returns false.
        /// </summary>
        static public bool Merge(CmdInfo info)
        {
            FileStream fs = new System.IO.FileStream(info.inFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.StreamReader rd = new System.IO.StreamReader(fs, System.Text.UTF8Encoding.UTF8);
            string strRead = rd.ReadToEnd();
            fs.Close();
            rd.Close();
            files fileList = JsonConvert.DeserializeObject<files>(strRead);
            if (fileList.filelist.Count<=1)
            {
                return false;
            }
            string strExt = Path.GetExtension(fileList.filelist[0]);
            // The tool comes from the first file's extension only; an unrecognized one yields
            // ToolBase, whose Merge returns false, so the first step fails.
            ToolBase tool = Factory.GetTool(strExt);


            string strSource = fileList.filelist[0];
            for (int i = 1; i < fileList.filelist.Count; i++)
            {
                // Each intermediate output is named after the next input's path plus the first
                // file's extension, so it is written beside that input.
                string strOutFile = fileList.filelist[i] + strExt;
                bool bMerged = tool.Merge(strSource, fileList.filelist[i], strOutFile);
                // Only outputs of earlier steps are deleted here; on the first pass strSource is
                // still the caller's first input, which must be kept.
                if (strSource !=fileList.filelist[i-1] )
                {
                    File.Delete(strSource);
                }
                if (!bMerged)
                {
                    return false;
                }
                strSource = strOutFile;
            }
            // File.Move throws if outFile already exists, and Main maps that to
            // CAN_NOT_COVERT_FILE.
            File.Move(strSource, info.outFile);
            return tool.GetFileSize(info.outFile) > 0;
        }


        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length==0)
            {
                return (int)ERROR_CODE.NO_INPUT_FILE;
            }
            CmdInfo cmdInfo = null;
            int nResult = 0;
            bool bExit = false;
            try
            {
                // The JSON is taken from the raw command line from the first '{' onward, so how
                // args were quoted or split does not matter; args is only checked for being
                // non-empty.
                string strArg = Environment.CommandLine;
                int nIndex = strArg.IndexOf('{');
                if (nIndex >=0)
                {
                    strArg = strArg.Substring(nIndex);
                }
                cmdInfo = JsonConvert.DeserializeObject<CmdInfo>(strArg);
                // JSON without a sign field leaves sign null, and this Length check then throws
                // into the catch below.
                if (cmdInfo.sign.Length <=0)
                {
                    return (int)ERROR_CODE.NO_SIGN;
                }
                if (!CheckSign(cmdInfo))
                {
                    return (int)ERROR_CODE.CAN_NOT_VERIFY;
                }
                // call holds a window handle, and polling it once a second exits the process with
                // PARENT_EXIT once that window is gone. The thread is a foreground thread, so
                // bExit must be set for it to stop and let the process end while the window still
                // exists.
                if (cmdInfo.call != 0)
                {
                    Thread thrWatch = new Thread(() => {
                        while (IsWindow((System.IntPtr)cmdInfo.call))
                        {
                            Thread.Sleep(1000);
                            if (bExit)
                            {
                                return;
                            }
                        }
                        Environment.Exit((int)ERROR_CODE.PARENT_EXIT);
                    });
                    thrWatch.Start();
                }
       
                // type doubles as the operation selector; any value other than merge, compress or
                // checkpwd reaches the tool's Convert, where PDFTool reads it again.
                if (cmdInfo.type=="merge")
                {
                    nResult = Merge(cmdInfo) ? (int)ERROR_CODE.SUCCESS : (int)ERROR_CODE.MERGE_FAIL;
                }
                else if (cmdInfo.type == "compress")
                {
                    string strExt = Path.GetExtension(cmdInfo.inFile);
                    nResult = Factory.GetTool(strExt).Compress(cmdInfo);
                }
                else if (cmdInfo.type == "checkpwd")
                {
                    // Password checks always use the PDF tool, whatever the input extension.
                    PDFTool tool = new PDFTool();
                    tool.InitLicense();
                    nResult = tool.CheckPwd(cmdInfo.inFile,cmdInfo.pwd);
                }
                else
                {
                    string strFileExt = Path.GetExtension(cmdInfo.inFile);
                    nResult = Factory.GetTool(strFileExt).Convert(cmdInfo);
                }

                // Stops the watcher loop within about a second of the work finishing.
                bExit = true;
            }
            catch (Exception)
            {
                // Any exception from parsing, verification or the tools, including malformed JSON,
                // ends as CAN_NOT_COVERT_FILE.
                bExit = true;
                nResult = (int)ERROR_CODE.CAN_NOT_COVERT_FILE;
            }
            return nResult;
        }
    }
}
