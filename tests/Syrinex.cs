/*
 * Starts SYRINEX.exe under mono from a chosen working directory, types empty lines into it, and
 * returns its standard output and exit code. NewFolder makes a uniquely named temporary folder to
 * launch from. Test parallelization is off for the whole assembly, so no two runs write to the
 * shared log at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYRINEX.Tests
{
    /// <summary>Starts the built SYRINEX.exe under Mono as a user does and keeps what it printed.</summary>
    public class Syrinex
    {
        /// <summary>
        /// Goes four folders up from the test output folder, for example tests/bin/Debug/net48, and
        /// down into src/bin, reusing the configuration folder's name (Debug here) to reach
        /// src/bin/Debug/net48.
        /// </summary>
        public static readonly string ExeFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "..", "..", "..", "..", "src", "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48");

        public int ExitCode;
        public string Output;

        /// <summary>Runs the program from launchFolder, with a few Enter keys typed for -p.</summary>
        public static Syrinex Run(string launchFolder, params string[] args)
        {
            // The exe path is quoted but the arguments are joined with plain spaces, so an
            // argument containing a space reaches the program as several arguments.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(ExeFolder, "SYRINEX.exe") + "\" " + string.Join(" ", args))
            {
                WorkingDirectory = launchFolder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
            };
            using (var process = Process.Start(info))
            {
                // Four Enter keys answer the -p prompts, and closing input ends any further reads.
                process.StandardInput.Write("\n\n\n\n");
                process.StandardInput.Close();
                // All output is read before WaitForExit, so the child cannot block on a full
                // output pipe.
                var run = new Syrinex { Output = process.StandardOutput.ReadToEnd() };
                process.WaitForExit();
                run.ExitCode = process.ExitCode;
                return run;
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "syrinex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
