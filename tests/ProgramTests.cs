/*
 * Runs the built console program with different command lines and checks what it prints, its exit
 * code and what it writes to its log. Each test makes its own temporary folder with
 * Syrinex.NewFolder, starts the exe there with Syrinex.Run, and asserts on the captured standard
 * output. The debug test reads the shared log file beside the exe instead, through LogOf, which
 * returns only what a single run appended.
 */
using System.IO;
using Xunit;

namespace SYRINEX.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void FewerThanTwoArgumentsPrintUsage()
        {
            // With only one argument the program prints its usage text, so the "-v" switch is not
            // acted on here.
            var run = Syrinex.Run(Syrinex.NewFolder(), "-v");
            Assert.Contains("usage: directory asc_file or asc_filelist", run.Output);
            Assert.Contains("-ar\t\tCreate the Actuals Residuals graph", run.Output);
            Assert.DoesNotContain("Aboxdn Version", run.Output);
        }

        [Fact]
        public void VersionSwitchPrintsVersionAndExits()
        {
            string folder = Syrinex.NewFolder();
            // The folder is both the working directory and the directory argument, so the
            // directory check passes and -v must exit before "x.asc" is looked up.
            var run = Syrinex.Run(folder, folder, "x.asc", "-v");
            Assert.Contains("Aboxdn Version: 1.0.0", run.Output);
            Assert.Equal(0, run.ExitCode);
            Assert.DoesNotContain("was not found", run.Output);
        }

        [Fact]
        public void MissingFolderHaltsWithError()
        {
            string folder = Path.Combine(Syrinex.NewFolder(), "absent");
            // The directory check comes before the version switch: a missing directory stops the
            // run with a nonzero exit code and no version line.
            var run = Syrinex.Run(Syrinex.NewFolder(), folder, "x.asc", "-v");
            Assert.Contains("The specified directory: " + folder + " does not exist!", run.Output);
            Assert.NotEqual(0, run.ExitCode);
            Assert.DoesNotContain("Aboxdn Version", run.Output);
        }

        [Fact]
        public void MissingFileIsReported()
        {
            string folder = Syrinex.NewFolder();
            var run = Syrinex.Run(folder, folder, "absent.lst");
            Assert.Contains("The list file ( absent.lst ) was not found!", run.Output);
        }

        [Fact]
        public void DebugSwitchWritesDebugLinesToTheLog()
        {
            string folder = Syrinex.NewFolder();
            // An empty list file lets the list be processed without any entries.
            File.WriteAllText(Path.Combine(folder, "list.lst"), "");
            // Each run is measured separately, so the plain log holds nothing from the later debug
            // run.
            string plain = LogOf(() => Syrinex.Run(folder, folder, "list.lst"));
            string debug = LogOf(() => Syrinex.Run(folder, folder, "list.lst", "-d"));

            Assert.Contains("INFO  SYRINEX.Program - Processing a List of Files.", plain);
            Assert.DoesNotContain("DEBUG", plain);
            Assert.DoesNotContain("Debug level logging has been enabled!", plain);
            Assert.Contains("Debug level logging has been enabled!", debug);
            Assert.Contains("DEBUG SYRINEX.Program - Enter copyafsfiles.", debug);
        }

        /// <summary>What one run adds to the log file beside the exe.</summary>
        private static string LogOf(System.Action run)
        {
            string log = Path.Combine(Syrinex.ExeFolder, "SYRINEX.log");
            // Reading starts at the log's current length, or at 0 when there is no log yet; a
            // 1200-byte log means only bytes from 1200 onward are returned.
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;
            run();
            using (var reader = new StreamReader(log))
            {
                reader.BaseStream.Seek(start, SeekOrigin.Begin);
                return reader.ReadToEnd();
            }
        }
    }
}
