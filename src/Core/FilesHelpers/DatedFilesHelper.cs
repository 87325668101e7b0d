using DranoTra.Core.SamplesSupplier;
using System.Collections.Generic;

namespace DranoTra.Core.FilesHelpers
{
	/// <summary>
	/// Dated day files, at the root and under TIMESTAMPED; the reading stands in the older
	/// DranoTra.Core.SamplesFilesHelper.
	/// </summary>
	public static class DatedFilesHelper
	{
		public static List<DatedSamplesFileSupplier> GetDatedSamplesFilesFromRootFolder(string rootFolderPath)
		{
			return Core.SamplesFilesHelper.GetDatedSamplesFilesFromRootFolder(rootFolderPath);
		}

		public static bool ContainsAtLeastOneDatedSamplesFile(string rootFolderPath)
		{
			return GetDatedSamplesFilesFromRootFolder(rootFolderPath).Count > 0;
		}
	}
}
