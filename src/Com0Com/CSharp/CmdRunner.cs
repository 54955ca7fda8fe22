/*
 * Starts a program in a chosen working folder with no shell or window. It waits for the program to
 * end and returns its standard output as non-empty lines.
 */
using System;
using System.Diagnostics;

namespace Com0Com.CSharp
{
    public class CmdRunner : ICmdRunner
    {
        public string[] RunCommandGetStdOut(string workingDir, string command, string args)
        {
            var startInfo = new ProcessStartInfo(command, args)
            {
                WorkingDirectory = workingDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            using (Process process = Process.Start(startInfo))
            {
                // The output is read to the end before waiting, so a full output pipe cannot block
                // the child while this thread waits for it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // For example, output of a, CRLF, CRLF, b, LF gives the two lines a and b, because
                // both line endings split and blank lines are dropped.
                return output.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
