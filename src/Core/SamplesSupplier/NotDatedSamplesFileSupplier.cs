/*
 * A single undated file read as one recording, with each missing time replaced by the time elapsed
 * since DateTime.MinValue.
 */
using System.IO;

namespace DranoTra.Core.SamplesSupplier
{
	/// <summary>
	/// One undated file opened on its own.
	/// </summary>
	public class NotDatedSamplesFileSupplier : BaseSamplesSupplier
	{
		public string FilePath { get; private set; }

		public NotDatedSamplesFileSupplier(string filePath)
		{
			FilePath = filePath;
		}

		public override void PopulateSamples()
		{
			// Sample i gets i × 5 s, so three rows give 0, 5 and 10 s.
			SampleSupplierResult = new SampleSupplierResult(SetElapsedTimes(ReadSamplesFile(FilePath)));
		}

		public override string ToString()
		{
			return $"Fichier {Path.GetFileName(FilePath)} (sans horodatage)";
		}
	}
}
