using System;
using System.Collections.Generic;
using System.Linq;

namespace DranoTra.Core.SamplesSupplier
{
	/// <summary>
	/// Undated files whose numbers follow on one another (N.csv, N+1.csv...), read as one
	/// recording. NotDatedFilesHelper fills FilePaths and SamplesCount.
	/// </summary>
	public class NotDatedSamplesFilesBlockSupplier : BaseSamplesSupplier
	{
		private readonly int _firstFileNumber;

		public List<string> FilePaths { get; private set; } = new List<string>();

		public int SamplesCount { get; set; }

		public int FileCount => FilePaths.Count;

		public string RootFolderPath { get; private set; }

		public NotDatedSamplesFilesBlockSupplier(int firstFileNumber, string rootFolderPath)
		{
			_firstFileNumber = firstFileNumber;
			RootFolderPath = rootFolderPath;
		}

		/// <summary>
		/// Known from the files' line count, before any sample is read.
		/// </summary>
		public override TimeSpan Duration => TimeSpan.FromSeconds(SAMPLE_PERIOD_SECONDS * SamplesCount);

		public override void PopulateSamples()
		{
			SampleSupplierResult = new SampleSupplierResult(SetElapsedTimes(FilePaths.SelectMany(ReadSamplesFile).ToList()));
		}

		public override string ToString()
		{
			return $"Enregistrement n°{_firstFileNumber} ({FileCount} fichier(s), durée {FormatDuration()})";
		}
	}
}
