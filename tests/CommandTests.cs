/*
 * Runs the built program as a child process with signed commands and checks its exit codes against
 * ERROR_CODE. Command builds the argument from a file, with the key hashed from the file's bytes
 * and the sign hashed from the fields plus a salt, so each test can spoil one part of the check at
 * a time. The second test points call at a live process and then at one that has exited, and uses
 * a named pipe to hold a merge job until only the watch can end it.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace OfficeTools.Tests
{
    // The built program run as a process on signed commands, and the watch on the caller's window.
    public class CommandTests
    {
        static Process Start(string argument)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet");
            // The program is run through dotnet on OfficeTools.dll beside the test binaries;
            // ArgumentList hands the whole command over as one argument, quotes included.
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "OfficeTools.dll"));
            if (argument != null)
            {
                info.ArgumentList.Add(argument);
            }
            return Process.Start(info);
        }

        static int Run(string argument)
        {
            using Process process = Start(argument);
            // There is no timeout, so a command the program never finishes hangs this test.
            process.WaitForExit();
            return process.ExitCode;
        }

        static string Md5(byte[] data)
        {
            return System.Convert.ToHexString(MD5.HashData(data)).ToLower();
        }

        // A command signed as the README says, unless key or sign is given.
        static string Command(string inFile, int call = 0, string key = null, string sign = null)
        {
            string outFile = inFile + ".out";
            // The key is the lowercase hex MD5 of the file's bytes; a given key skips the read,
            // which the pipe test below needs.
            key ??= Md5(File.ReadAllBytes(inFile));
            // The sign hashes inFile, outFile, time, call, key and salt in that order, so time
            // must be 7 both here and in the text below. For example, with call 0 it hashes inFile
            // + ".out" path + "7" + "0" + key + salt.
            sign ??= Md5(Encoding.UTF8.GetBytes(inFile + outFile + "7" + call + key + "YOUR_SIGN_SALT"));
            return "{'inFile':'" + inFile + "','outFile':'" + outFile + "','time':7,'call':" + call + ",'key':'" + key + "','sign':'" + sign + "'}";
        }

        static string Input(string extension)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            File.WriteAllText(file, "text");
            return file;
        }

        [Fact]
        public void ChecksTheCommandAndPicksTheTool()
        {
            string unknown = Input(".xyz");
            Assert.Equal((int)ERROR_CODE.NO_INPUT_FILE, Run(null));
            Assert.Equal((int)ERROR_CODE.NO_SIGN, Run(Command(unknown, sign: "")));
            // The sign is worked out from the wrong key, so it matches the command, and only the
            // key's comparison with the file's hash can fail.
            Assert.Equal((int)ERROR_CODE.CAN_NOT_VERIFY, Run(Command(unknown, key: "0123")));
            Assert.Equal((int)ERROR_CODE.CAN_NOT_VERIFY, Run(Command(unknown, sign: "0123")));
            // A fully valid command reaches the tool choice, where the unknown extension is
            // refused.
            Assert.Equal((int)ERROR_CODE.NOT_SUPPORT_CONVERT, Run(Command(unknown)));
            // A .docx that holds only plain text gets a tool by its extension but cannot be read.
            Assert.Equal((int)ERROR_CODE.CAN_NOT_COVERT_FILE, Run(Command(Input(".docx"))));
        }

        [Fact]
        public void EndsWhenTheCallerIsGone()
        {
            string unknown = Input(".xyz");
            // The call is this test process's own id, which is alive, so the job goes on to its
            // normal failure.
            Assert.Equal((int)ERROR_CODE.NOT_SUPPORT_CONVERT, Run(Command(unknown, Environment.ProcessId)));

            // A merge whose file list is a pipe: it is read once for the key, then the job waits on it for good.
            string list = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Process.Start("mkfifo", list).WaitForExit();
            string content = "{'filelist':['a.xyz','b.xyz']}";
            using Process gone = Process.Start("true");
            // The process exits at once, so its id names no running process when the command is
            // sent.
            gone.WaitForExit();
            // The key is passed in because reading a pipe here would block. Replace puts type
            // before the only closing brace, and type is not part of the sign.
            string command = Command(list, gone.Id, Md5(Encoding.UTF8.GetBytes(content))).Replace("}", ",'type':'merge'}");
            using Process process = Start(command);
            // Opening a pipe to write blocks until the program opens it to read, so the write runs
            // on another task; once it is done no writer is left, and the job's next read never
            // returns.
            Task.Run(() => File.WriteAllText(list, content));
            // The wait is capped at 20 seconds; a process still running is killed so that
            // Assert.True fails instead of the run hanging.
            bool ended = process.WaitForExit(20000);
            if (!ended)
            {
                process.Kill();
            }
            Assert.True(ended);
            Assert.Equal((int)ERROR_CODE.PARENT_EXIT, process.ExitCode);
        }
    }
}
