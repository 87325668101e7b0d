using System;

namespace DranoTra.Core
{
	/// <summary>
	/// One sample of the logger, taken every 5 seconds. The properties keep the order of the
	/// card's CSV columns, since CsvWriter writes them in this order.
	/// </summary>
	public class SampleDefinition
	{
		public DateTime DateTime { get; set; }
		public double CO2 { get; set; }
		public double Temperature { get; set; }
		public double Humidity { get; set; }
	}
}
