using System;
using System.IO;
using System.Linq;

namespace DranoTra.Tests
{
    /// <summary>
    /// A memory card's folder, made in the temp folder for one test and deleted after it.
    /// </summary>
    public sealed class Card : IDisposable
    {
        public string Root { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DranoTraTests", Guid.NewGuid().ToString("N"));

        public string Path(params string[] parts) => System.IO.Path.Combine(new[] { Root }.Concat(parts).ToArray());

        /// <summary>NOTIME layout: header, one row a sample, an empty last line.</summary>
        public string Undated(string relativePath, int samples, int co2 = 400)
        {
            var rows = Enumerable.Range(0, samples).Select(i => $"{co2 + i % 10},20.5,45");
            return Write(relativePath, "CO2,Temperature,Humidity\n" + string.Concat(rows.Select(r => r + "\n")) + "\n");
        }

        /// <summary>Dated layout: one sample every 5 s from the start.</summary>
        public string Dated(string relativePath, DateTime start, int samples)
        {
            var rows = Enumerable.Range(0, samples).Select(i => $"{start.AddSeconds(5 * i):yyyy-MM-dd HH:mm:ss},{500 + i},21.5,40");
            return Write(relativePath, "DateTime,CO2,Temperature,Humidity\n" + string.Concat(rows.Select(r => r + "\n")));
        }

        public string Write(string relativePath, string content)
        {
            var path = Path(relativePath.Split('/'));
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }
    }
}
