using System.IO;
using System.Linq;
using Xunit;

namespace SYRINEX.Tests
{
    public class ChartTests
    {
        private readonly string folder = Syrinex.NewFolder();

        private string[] ChartsFor(params string[] switches)
        {
            AscFile.Write(folder, "sales.asc", AscFile.Lines("SALES", AscFile.Spiked(), 6));
            var run = Syrinex.Run(folder, new[] { folder, "sales.asc" }.Concat(switches).ToArray());
            Assert.Contains("Time elapsed", run.Output);
            return Directory.GetFiles(folder, "*.png").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void WithoutSwitchesEveryChartIsDrawn()
        {
            var charts = ChartsFor();

            Assert.Equal(new[] { "salesAct", "salesActCleanse", "salesActFit", "salesActFitFore", "salesActFitForeNL",
                                 "salesActFore", "salesActRes", "salesFitFore", "salesFore", "salesRes" }, charts);
            foreach (string chart in charts)
            {
                byte[] png = File.ReadAllBytes(Path.Combine(folder, chart + ".png"));
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
                Assert.Equal(1920, (png[18] << 8) | png[19]);
                Assert.Equal(1080, (png[22] << 8) | png[23]);
            }
        }

        [Theory]
        [InlineData("-a", "salesAct")]
        [InlineData("-ac", "salesActCleanse")]
        [InlineData("-af", "salesActFore")]
        [InlineData("-aff", "salesActFitFore")]
        [InlineData("-ff", "salesFitFore")]
        [InlineData("-f", "salesFore")]
        [InlineData("-r", "salesActRes salesRes")]
        [InlineData("-ar", "salesActRes")]
        public void EachSelectionSwitchDrawsOnlyItsCharts(string selection, string charts)
        {
            Assert.Equal(charts.Split(' '), ChartsFor(selection));
        }

        [Fact]
        public void FlatForecastAloneIsDrawn()
        {
            AscFile.Write(folder, "flat.asc", AscFile.Lines("FLAT", Enumerable.Repeat(50.0, 24).ToArray(), 6));

            var run = Syrinex.Run(folder, folder, "flat.asc", "-f");

            Assert.DoesNotContain("An error occured", run.Output);
            Assert.True(File.Exists(Path.Combine(folder, "flatFore.png")));
        }

        [Fact]
        public void NoGraphsAndNoLimitsSwitchesLeaveChartsOut()
        {
            Assert.Empty(ChartsFor("-ng"));
            Assert.DoesNotContain("salesActFitForeNL", ChartsFor("-nl"));
            Assert.Equal(9, ChartsFor("-nl").Length);
        }

        [Fact]
        public void NoInterventionsSwitchDropsTheSpikeLabel()
        {
            string chart = Path.Combine(folder, "salesAct.png");
            ChartsFor("-a");
            byte[] labelled = File.ReadAllBytes(chart);
            ChartsFor("-a");
            byte[] again = File.ReadAllBytes(chart);
            ChartsFor("-a", "-ni");

            Assert.Equal(labelled, again);
            Assert.NotEqual(labelled, File.ReadAllBytes(chart));
        }

        [Fact]
        public void ListFileDrawsChartsForEachSeries()
        {
            AscFile.Write(folder, "a.asc", AscFile.Lines("A", AscFile.Spiked(), 6));
            AscFile.Write(folder, "b.asc", AscFile.Lines("B", AscFile.Spiked(), 3));
            File.WriteAllLines(Path.Combine(folder, "two.lst"), new[] { "a.asc", "b.asc" });

            var run = Syrinex.Run(folder, folder, "two.lst", "-f");

            Assert.Contains("Number of ASC files 2", run.Output);
            Assert.Equal(new[] { "aFore", "bFore" }, Directory.GetFiles(folder, "*.png").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n));
        }
    }
}
