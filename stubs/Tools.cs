// Helper of the Aspose stand-ins: runs LibreOffice, qpdf, Ghostscript and mutool, keeps the temporary files, which
// are removed when the process ends, and holds the licence check, which always refuses.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Aspose
{
    internal static class Tools
    {
        static readonly string TempDir = Path.Combine(Path.GetTempPath(), "aspose-stand-in-" + Environment.ProcessId);

        static Tools()
        {
            Directory.CreateDirectory(TempDir);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(TempDir, true);
        }

        public static string Temp(string extension)
        {
            return Path.Combine(TempDir, Path.GetRandomFileName() + extension);
        }

        // Runs a program; its exit code, with what it wrote in output.
        public static int Run(out string output, string program, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(program) { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            using (Process process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        // Runs a program that must succeed (qpdf's 3 is success with warnings); what it wrote.
        public static string Check(string program, params string[] args)
        {
            string output;
            int code = Run(out output, program, args);
            if (code != 0 && !(code == 3 && program == "qpdf"))
            {
                throw new IOException(program + " failed: " + output);
            }
            return output;
        }

        // LibreOffice converts file to format (an extension, or "extension:filter"), written to outFile.
        public static void Convert(string file, string format, string outFile, string inFilter = null)
        {
            string dir = Temp("");
            string profile = Temp("");
            List<string> args = new List<string> { "--headless", "-env:UserInstallation=file://" + profile, "--convert-to", format, "--outdir", dir };
            if (inFilter != null)
            {
                args.Add("--infilter=" + inFilter);
            }
            args.Add(file);
            string output;
            Run(out output, "soffice", args.ToArray());
            string result = Path.Combine(dir, Path.GetFileNameWithoutExtension(file) + "." + format.Split(':')[0]);
            if (!File.Exists(result))
            {
                throw new IOException("LibreOffice wrote nothing: " + output);
            }
            File.Copy(result, outFile, true);
            Directory.Delete(dir, true);
            Directory.Delete(profile, true);
        }
    }

    // The licence check of every Aspose stand-in: it always refuses, whatever it is given.
    public class RefusedLicense
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No Aspose licence: the stand-in always refuses.");
        }

        public void SetLicense(string fileName)
        {
            throw new InvalidOperationException("No Aspose licence: the stand-in always refuses.");
        }
    }
}
