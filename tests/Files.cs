/*
 * Shared helpers for the tests: each output gets its own new directory under the temp folder,
 * fixtures are copied from the data folder into such a directory so that tests never touch the
 * originals, and text is read back through the installed mutool or LibreOffice.
 */
using System.Diagnostics;

namespace OfficeTools.Tests
{
    // Fixtures copied to a fresh place, new output paths, and what the installed tools read back.
    static class Files
    {
        public static readonly byte[] Ole = { 0xD0, 0xCF, 0x11, 0xE0 };

        public static string Out(string extension)
        {
            // A random directory per call keeps the outputs of tests that run at once apart; only
            // the directory is created, not the file.
            string dir = Path.Combine(Path.GetTempPath(), "officetools-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "out" + extension);
        }

        public static string Fixture(string name)
        {
            // The directory of a new Out path is used, so each copy sits alone and keeps its name
            // and extension.
            string file = Path.Combine(Path.GetDirectoryName(Out("")), name);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", name), file);
            return file;
        }

        public static string Run(string program, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, args) { RedirectStandardOutput = true };
            using Process process = Process.Start(info);
            // Standard output is read to the end before the wait, so a full pipe cannot stall the
            // child; the exit code is ignored.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        public static bool StartsWith(string file, byte[] head)
        {
            // A file shorter than head yields fewer bytes and so gives false.
            return File.ReadAllBytes(file).Take(head.Length).SequenceEqual(head);
        }

        // The text of a PDF (mutool), or of any other document (LibreOffice to plain text).
        public static string Text(string file)
        {
            if (file.EndsWith(".pdf"))
            {
                // With -o - mutool writes the text to standard output, which Run returns.
                return Run("mutool", "draw", "-F", "txt", "-o", "-", file);
            }
            string dir = Path.GetDirectoryName(Out(""));
            // Each call gets its own LibreOffice profile inside the fresh directory, and the text
            // file is written there under the input's base name with .txt.
            Run("soffice", "--headless", "-env:UserInstallation=file://" + dir + "/profile", "--convert-to", "txt:Text (encoded):UTF8", "--outdir", dir, file);
            return File.ReadAllText(Path.Combine(dir, Path.GetFileNameWithoutExtension(file) + ".txt"));
        }
    }
}
