using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SYRINEX.Tests
{
    public class EngineTests
    {
        private readonly string folder = Syrinex.NewFolder();

        [Fact]
        public void OneSeriesIsForecastAndReported()
        {
            string launch = Syrinex.NewFolder();
            Directory.CreateDirectory(Path.Combine(launch, "control"));
            File.WriteAllText(Path.Combine(launch, "control", "model.syrinex"), "settings");
            AscFile.Write(folder, "sales.asc", AscFile.Lines("SALES", AscFile.Spiked(), 6));

            var run = Syrinex.Run(launch, folder, "sales.asc", "-ng");

            Assert.Contains("Data: read 37 lines", run.Output);
            Assert.Matches(@"R2 Value = 0\.\d+", run.Output);
            Assert.Contains("Total Forecasts = 6", run.Output);
            Assert.Contains("Time elapsed", run.Output);
            Assert.Equal("sales.asc", File.ReadAllText(Path.Combine(folder, "current.inp")));
            Assert.Equal("settings", File.ReadAllText(Path.Combine(folder, "model.syrinex")));
            string report = File.ReadAllText(Path.Combine(folder, "sales.HTM"));
            Assert.Equal(File.ReadAllText(Path.Combine(folder, "DETAILS.HTM")), report);
            Assert.Contains("<td>11</td><td>Pulse</td><td>179</td>", report);
            Assert.Equal(6, Regex.Matches(report, @"<tr><td>(2[5-9]|30)</td>").Count);
        }

        [Fact]
        public void ListFileProcessesEachEntryAndPauses()
        {
            AscFile.Write(folder, "a.asc", AscFile.Lines("A", AscFile.Spiked(), 6));
            AscFile.Write(folder, "b.asc", AscFile.Lines("B", AscFile.Spiked(), 6));
            File.WriteAllLines(Path.Combine(folder, "two.lst"), new[] { "a.asc", "", "b.asc" });

            var run = Syrinex.Run(folder, folder, "two.lst", "-ng", "-p");

            Assert.Equal(3, run.Output.Split(new[] { "===========================" }, System.StringSplitOptions.None).Length - 1);
            Assert.Equal(2, run.Output.Split(new[] { "Total Forecasts = 6" }, System.StringSplitOptions.None).Length - 1);
            Assert.Equal(2, run.Output.Split(new[] { "Press any key to continue" }, System.StringSplitOptions.None).Length - 1);
            Assert.Contains("Number of ASC files 2", run.Output);
            Assert.True(File.Exists(Path.Combine(folder, "a.HTM")) && File.Exists(Path.Combine(folder, "b.HTM")));
        }

        [Fact]
        public void MalformedFilesAreNotProcessed()
        {
            var lines = AscFile.Lines("SALES", AscFile.Spiked(), 6);
            lines[1] = "two";
            AscFile.Write(folder, "word.asc", lines);
            AscFile.Write(folder, "short.asc", AscFile.Lines("SALES", AscFile.Spiked(), 6).Take(20));

            var word = Syrinex.Run(folder, folder, "word.asc", "-ng");
            var cut = Syrinex.Run(folder, folder, "short.asc", "-ng");

            Assert.Contains("Error Reading Objectives", word.Output);
            Assert.Contains("Error Reading Historical Data", cut.Output);
            Assert.All(new[] { word, cut }, run => Assert.Contains("File was not processed.", run.Output));
            Assert.False(File.Exists(Path.Combine(folder, "DETAILS.HTM")));
        }

        [Fact]
        public void CountsOutOfRangeAreRefused()
        {
            var lines = AscFile.Lines("SALES", AscFile.Spiked(), 6);
            lines[3] = "151";
            AscFile.Write(folder, "many.asc", lines);

            var run = Syrinex.Run(folder, folder, "many.asc", "-ng");

            Assert.Contains("Error Reading Properties", run.Output);
            Assert.Contains("File was not processed.", run.Output);
        }

        [Fact]
        public void EngineErrorLeavesNoReport()
        {
            AscFile.Write(folder, "tiny.asc", AscFile.Lines("TINY", new[] { 1.0, 2.0 }, 6));

            var run = Syrinex.Run(folder, folder, "tiny.asc", "-ng");

            Assert.Contains("An error was returned by the Engine, error code: 1", run.Output);
            Assert.DoesNotContain("R2 Value", run.Output);
            Assert.False(File.Exists(Path.Combine(folder, "tiny.HTM")));
        }

        [Fact]
        public void LongNamesAreCutTo22Characters()
        {
            AscFile.Write(folder, "long.asc", AscFile.Lines("ABCDEFGHIJKLMNOPQRSTUVWXYZ", AscFile.Spiked(), 6));

            Syrinex.Run(folder, folder, "long.asc", "-ng");

            Assert.Contains("<h1>Series ABCDEFGHIJKLMNOPQRSTUV</h1>", File.ReadAllText(Path.Combine(folder, "long.HTM")));
        }

        [Fact]
        public void BlankValuesReadAsZero()
        {
            var lines = AscFile.Lines("SALES", AscFile.Spiked(), 6);
            lines[0] = "";
            lines[13 + 4] = " ";
            AscFile.Write(folder, "blank.asc", lines);

            var run = Syrinex.Run(folder, folder, "blank.asc", "-ng");

            Assert.Contains("Total Forecasts = 6", run.Output);
            Assert.Contains("<td>5</td><td>Pulse</td><td>0</td>", File.ReadAllText(Path.Combine(folder, "blank.HTM")));
        }

        [Fact]
        public void DecimalPointsAreReadUnderACommaLocale()
        {
            AscFile.Write(folder, "dec.asc", AscFile.Lines("SALES", AscFile.Spiked().Select(v => v + 0.5).ToArray(), 6));
            string locale = System.Environment.GetEnvironmentVariable("LC_ALL");
            System.Environment.SetEnvironmentVariable("LC_ALL", "de_DE.UTF-8");
            try
            {
                Syrinex.Run(folder, folder, "dec.asc", "-ng");
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("LC_ALL", locale);
            }

            Assert.Contains("<td>11</td><td>Pulse</td><td>179.5</td>", File.ReadAllText(Path.Combine(folder, "dec.HTM")));
        }

        [Fact]
        public void FutureValuesAreReadOnlyForTypesOneToThree()
        {
            foreach (var type in new[] { "1", "4" })
            {
                var lines = AscFile.Lines("CAUSE", AscFile.Spiked(), 6).Take(11).ToList();
                lines[3] = "2";
                lines.AddRange(new[] { "CAUSE", "SALES", type, "0" });
                lines.AddRange(AscFile.Spiked().Concat(AscFile.Spiked()).Select(v => v.ToString()));
                lines.AddRange(Enumerable.Repeat("7", 6));
                AscFile.Write(folder, "two.asc", lines);

                var run = Syrinex.Run(folder, folder, "two.asc", "-ng");

                Assert.Contains(type == "1" ? "Data: read 69 lines" : "Data: read 63 lines", run.Output);
                Assert.Contains("Total Forecasts = 6", run.Output);
            }
        }
    }
}
