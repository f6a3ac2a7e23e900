/*
 * Shared types: the exit codes Main returns, the format families Factory resolves, the JSON
 * request model, and the file list read by merge.
 */
using System.Collections.Generic;

namespace OfficeTools
{
    /// <summary>
    /// Values run from 0 upward in declaration order and reach external callers as exit codes.
    /// Inserting a member anywhere but the end renumbers every member after it.
    /// </summary>
    public enum ERROR_CODE
    {
        SUCCESS = 0,
        NO_INPUT_FILE,
        NO_SIGN,
        CAN_NOT_VERIFY,
        PARENT_EXIT,
        CAN_NOT_COVERT_FILE,
        NOT_SUPPORT_CONVERT,
        CONVERT_FAIL,
        SAVE_FAIL,
        OUTPUT_NOT_SUPPORT,
        MERGE_FAIL,
        INVALID_INPUT_PASSWORD
    }

    /// <summary>
    /// M_NULL is the zero default and makes Factory fall back to ToolBase.
    /// </summary>
    public enum MODULE_TYPE
    {
        M_NULL,
        M_WORDS,
        M_EXCEL,
        M_PPT,
        M_PDF
    }

    /// <summary>
    /// Filled by Json.NET from the command line. Numeric and flag fields start at 0 or false, while
    /// string fields stay null when the JSON omits them.
    /// </summary>
    public class CmdInfo
    {
        public CmdInfo()
        {
            time = 0;
            call = 0;
            cpQuality = 0;
            cpDpi = 0;
            cpDecode = false;
            cpRuo = false;
            cpRus = false;
            cpLds = false;
            cpArpc = false;
            cpUf = false;
            cpAnts = false;
            cpForms = false;
            pdfFormat = 0;
        }
        public string inFile { get; set; }
        public string outFile { get; set; }
        /// <summary>
        /// time and call enter the signature through ToString, so their text form must match what
        /// the signer hashed.
        /// </summary>
        public long time { get; set; }
        public int call { get; set; }
        public string sign { get; set; }
        public string key { get; set; }
        /// <summary>
        /// Selects the operation in Main; for PDF input it can also carry P2A, A2P or a page count
        /// per split chunk.
        /// </summary>
        public string type { get; set; }
        public string pwd { get; set; }
        public string fileType { get; set; }
        /// <summary>
        /// Cast to the Aspose PdfFormat for P2A conversion.
        /// </summary>
        public int pdfFormat { get; set; }

        /// <summary>
        /// Image quality for the compress paths. 0 leaves PDF image quality alone, but Excel and
        /// slide images are still re-encoded at quality 0.
        /// </summary>
        public int cpQuality { get; set; }
        public int cpDpi { get; set; }
        public bool cpDecode { get; set; }
        public bool cpRuo { get; set; }
        public bool cpRus { get; set; }
        public bool cpLds { get; set; }
        public bool cpArpc { get; set; }
        public bool cpUf { get; set; }
        public bool cpAnts { get; set; }
        public bool cpForms { get; set; }
    }

#pragma warning disable S6582 // Use the "is null" check
#pragma warning disable CS8618
#pragma warning disable S1104 // Disabled Code Smells
   
    public class files   
    {
        /// <summary>
        /// Read from the merge request file; Merge needs at least two entries.
        /// </summary>
        public List<string> filelist;
    }
}
