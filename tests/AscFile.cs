using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SYRINEX.Tests
{
    /// <summary>Writes .asc series files: objectives, properties, names, types, history, future values.</summary>
    public static class AscFile
    {
        /// <summary>A 24-point monthly series, a rising line with a spike at observation 11.</summary>
        public static double[] Spiked()
        {
            return Enumerable.Range(0, 24).Select(i => 100.0 + 2 * i + (i % 3 == 0 ? 3 : -1) + (i == 10 ? 60 : 0)).ToArray();
        }

        public static List<string> Lines(string name, double[] history, int forecasts)
        {
            var lines = new List<string> { "1", "0", "0", "1", "12", "2020", "1", history.Length.ToString(), forecasts.ToString(), "0", "0", name, "0" };
            lines.AddRange(history.Select(v => v.ToString()));
            return lines;
        }

        public static void Write(string folder, string file, IEnumerable<string> lines)
        {
            File.WriteAllLines(Path.Combine(folder, file), lines);
        }
    }
}
