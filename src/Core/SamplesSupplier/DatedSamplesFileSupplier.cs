/*
 * A dated day file read as one recording. The constructor keeps its path and day, PopulateSamples
 * reads the file's samples, and ToString turns the day into the title.
 */
using System;

namespace DranoTra.Core.SamplesSupplier
{
	/// <summary>
	/// One dated day file, yyyy/MM/dd.csv.
	/// </summary>
	public class DatedSamplesFileSupplier : BaseSamplesSupplier
	{
		public string FilePath { get; private set; }

		public DateTime StartDateTime { get; private set; }

		public DatedSamplesFileSupplier(string filePath, DateTime date)
		{
			FilePath = filePath;
			StartDateTime = date;
		}

		public override void PopulateSamples()
		{
			// No SetElapsedTimes here, so each sample keeps the DateTime written in its own row.
			SampleSupplierResult = new SampleSupplierResult(ReadSamplesFile(FilePath));
		}

		public override string ToString()
		{
			return $"Enregistrement du {StartDateTime.ToLongDateString()}";
		}
	}
}
