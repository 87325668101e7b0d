using System.Collections.Generic;
using System.Linq;

namespace DranoTra.Core.Stats
{
	/// <summary>
	/// Minimum, mean and maximum of each measure of the plotted recording, one row a measure.
	/// </summary>
	public class StatsViewModel
	{
		public List<StatsRow> Rows { get; private set; }

		public StatsViewModel(IEnumerable<SampleDefinition> samples)
		{
			Rows = new List<StatsRow>
			{
				new StatsRow("CO2 [ppm]", samples.Select(x => x.CO2).ToList()),
				new StatsRow("Température [°C]", samples.Select(x => x.Temperature).ToList()),
				new StatsRow("Humidité relative [%]", samples.Select(x => x.Humidity).ToList()),
			};
		}
	}

	/// <summary>
	/// An empty recording leaves the values null.
	/// </summary>
	public class StatsRow
	{
		public string Measure { get; private set; }
		public double? Minimum { get; private set; }
		public double? Mean { get; private set; }
		public double? Maximum { get; private set; }

		public StatsRow(string measure, List<double> values)
		{
			Measure = measure;
			if (values.Count > 0)
			{
				Minimum = values.Min();
				Mean = values.Average();
				Maximum = values.Max();
			}
		}
	}
}
