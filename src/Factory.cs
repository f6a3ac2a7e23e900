/*
 * Maps a file extension to the Aspose-backed tool for that format and returns the tool with its
 * license already applied. The string overload looks the extension up in a table of four format
 * families and resolves a MODULE_TYPE. It then hands that type to the enum overload, which creates
 * the concrete tool, falls back to a plain ToolBase for anything unmatched, and calls InitLicense
 * before returning.
 */
using System.Collections.Generic;

namespace OfficeTools
{
    internal class Factory
    {
        static public ToolBase GetTool(string strExt)
        {
            Dictionary<MODULE_TYPE, List<string>> dicRela = new();
            dicRela.Add(MODULE_TYPE.M_PPT, new List<string>( ){ ".ppt", ".pot", ".pps", ".pptx", ".potx", ".ppsx", ".pptm", ".ppsm", ".potm", ".odp", ".otp"});
            dicRela.Add(MODULE_TYPE.M_EXCEL, new List<string>() { ".xls", ".xlsx", ".xlsb", ".csv", ".tsv", ".ods", ".xlsm", ".xlt", ".xltm", ".xltx" });
            dicRela.Add(MODULE_TYPE.M_WORDS, new List<string>() { ".doc", ".docx", ".rtf", ".dot", ".dotx", ".dotm", ".odt", ".ott", ".wordm", ".htm", ".mhtm", ".mobi", ".txt", ".docm", ".xml", "txt" });
            dicRela.Add(MODULE_TYPE.M_PDF, new List<string>() { ".pdf", ".oxps"});
            MODULE_TYPE type = MODULE_TYPE.M_NULL;
            // Matching is an exact, case-sensitive string comparison, so ".DOCX" finds no family
            // and the type stays M_NULL. An empty extension also finds nothing.
            foreach (KeyValuePair<MODULE_TYPE, List<string>> kv in dicRela)        
            {
                // Find returns the matching element or null, so this comparison holds only when
                // strExt is in this family's list.
                if (kv.Value.Find(text =>
                {
                    return text == strExt;
                }) == strExt)
                {
                    type = kv.Key;
                    break;
                }
            }
            return GetTool(type);
        }

        static public ToolBase GetTool(MODULE_TYPE type)
        {
            ToolBase tool = null;
            switch (type)
            {
                case MODULE_TYPE.M_WORDS:
                    tool = new WordsTool();
                    break;
                case MODULE_TYPE.M_EXCEL:
                    tool = new ExcelTool();
                    break;
                case MODULE_TYPE.M_PPT:
                    tool = new PPTTool();
                    break;
                case MODULE_TYPE.M_PDF:
                    tool = new PDFTool();
                    break;
                case MODULE_TYPE.M_NULL:
                    break;
                default:
                    break;
            }
            // M_NULL and any unlisted value arrive here with tool still null. Callers therefore
            // get a ToolBase, whose operations report NOT_SUPPORT_CONVERT or false, instead of
            // null.
            if (tool == null)
            {
                tool = new ToolBase();
            }
            // Every returned tool has gone through InitLicense once; ToolBase's version does
            // nothing.
            tool.InitLicense();
            return tool;
        }
    }
}
