/*
 * Starts the built program in a child process, feeds it keystrokes through standard input and
 * watches its redirected output to check the menu, a Quicksort run and quitting. Output arrives on
 * another thread into a shared StringBuilder, which Count and WaitFor read under the same lock.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ParallelMark.Tests
{
    public class ProgramTests
    {
        private static int Count(StringBuilder output, string text)
        {
            lock (output)
            {
                // Regex.Escape makes the text match literally, so the dots in ".NET" and "..." are
                // not wildcards. The count covers all output so far, not just new lines.
                return Regex.Matches(output.ToString(), Regex.Escape(text)).Count;
            }
        }

        private static void WaitFor(StringBuilder output, string text, int count)
        {
            // Polls every 100 ms for up to two minutes; on timeout the assertion message carries
            // the whole output captured so far.
            DateTime end = DateTime.Now.AddMinutes(2);
            while (Count(output, text) < count)
            {
                Assert.True(DateTime.Now < end, "Timed out waiting for \"" + text + "\":\n" + output);
                Thread.Sleep(100);
            }
        }

        // Console.ReadKey needs a terminal, so the program runs under script's pseudo-terminal.
        [Fact]
        public void MenuRunsArraySortAndQuits()
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "ParallelMark.dll");
            // -e makes script return the child's exit code, so ExitCode below is dotnet's, and
            // /dev/null discards the typescript file.
            ProcessStartInfo info = new ProcessStartInfo("script", "-q -e -c \"dotnet '" + dll + "'\" /dev/null");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            StringBuilder output = new StringBuilder();

            using (Process process = Process.Start(info))
            {
                process.OutputDataReceived += (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
                process.BeginOutputReadLine();
                process.StandardInput.AutoFlush = true;

                // Counts are cumulative: seeing the prompt 1, 2 and 3 times marks the first menu,
                // the menu shown again after 'x', and the return after the sort.
                WaitFor(output, "Press q to quit", 1);
                Assert.Equal(1, Count(output, ".NET Parallel computation benchmark"));
                process.StandardInput.Write('x');
                WaitFor(output, "Press q to quit", 2);

                process.StandardInput.Write('e');
                WaitFor(output, "Press any key to continue", 1);
                Assert.Equal(1, Count(output, "Running 10 Quicksort tests..."));
                Assert.Equal(10, Count(output, "Test #"));
                Assert.Equal(1, Count(output, "Average result"));

                process.StandardInput.Write(' ');
                WaitFor(output, "Press q to quit", 3);
                process.StandardInput.Write('q');

                Assert.True(process.WaitForExit(30000), "The program did not quit on q");
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
