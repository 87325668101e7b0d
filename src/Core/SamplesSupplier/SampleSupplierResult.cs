using System.Collections.Generic;

namespace DranoTra.Core.SamplesSupplier
{
	/// <summary>
	/// Samples read by a supplier, in the order of its files.
	/// </summary>
	public class SampleSupplierResult
	{
		public List<SampleDefinition> Samples { get; private set; }

		public SampleSupplierResult(List<SampleDefinition> samples)
		{
			Samples = samples;
		}
	}
}
