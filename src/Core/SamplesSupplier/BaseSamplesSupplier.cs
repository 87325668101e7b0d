using CsvHelper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DranoTra.Core.SamplesSupplier
{
	/// <summary>
	/// Reads the card's CSV files, one sample every SAMPLE_PERIOD_SECONDS: dated files have the
	/// header "DateTime,CO2,Temperature,Humidity", undated ones "CO2,Temperature,Humidity".
	/// SampleSupplierResult stays null until PopulateSamples runs.
	/// </summary>
	public abstract class BaseSamplesSupplier : ISamplesSupplier
	{
		public const int SAMPLE_PERIOD_SECONDS = 5;

		public SampleSupplierResult SampleSupplierResult { get; protected set; }

		public string Title => GetTitle();

		public string GetTitle()
		{
			return ToString();
		}

		public virtual TimeSpan Duration => TimeSpan.FromSeconds(SAMPLE_PERIOD_SECONDS * (SampleSupplierResult?.Samples.Count ?? 0));

		public abstract void PopulateSamples();

		/// <summary>
		/// Duration as hours:minutes:seconds, hours going past 24 for recordings of several days.
		/// </summary>
		protected string FormatDuration()
		{
			return $"{(int)Duration.TotalHours:00}:{Duration:mm\\:ss}";
		}

		/// <summary>
		/// Reads one file; without a DateTime column, every sample keeps DateTime.MinValue.
		/// </summary>
		protected static List<SampleDefinition> ReadSamplesFile(string filePath)
		{
			try
			{
				using (var reader = new StreamReader(filePath))
				using (var csv = new CsvReader(reader))
				{
					csv.Configuration.Delimiter = ",";
					csv.Configuration.CultureInfo = CultureInfo.InvariantCulture;
					if (!csv.Read())
					{
						return new List<SampleDefinition>();
					}
					csv.ReadHeader();
					var map = csv.Configuration.AutoMap<SampleDefinition>();
					if (!csv.Context.HeaderRecord.Contains(nameof(SampleDefinition.DateTime)))
					{
						map.Map(x => x.DateTime).Ignore();
					}
					csv.Configuration.RegisterClassMap(map);
					return csv.GetRecords<SampleDefinition>().ToList();
				}
			}
			catch (Exception ex)
			{
				throw new Exception($"Le fichier '{filePath}' n'a pas pu être lu." + Environment.NewLine + ex.Message, ex);
			}
		}

		/// <summary>
		/// Undated samples get DateTime.MinValue plus SAMPLE_PERIOD_SECONDS a sample, so the chart
		/// shows the time elapsed since the recording started.
		/// </summary>
		protected static List<SampleDefinition> SetElapsedTimes(List<SampleDefinition> samples)
		{
			for (var index = 0; index < samples.Count; index++)
			{
				samples[index].DateTime = DateTime.MinValue.AddSeconds(index * SAMPLE_PERIOD_SECONDS);
			}
			return samples;
		}
	}
}
