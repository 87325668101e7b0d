/*
 * Reports true when the dated or the not-dated check finds a file; any exception yields false.
 */
namespace DranoTra.Core.FilesHelpers
{
	public static class SamplesFilesHelper
	{
		public static bool ContainsAtLeastOneSamplesFile(string folderPath)
		{
			try
			{
				return DatedFilesHelper.ContainsAtLeastOneDatedSamplesFile(folderPath) || NotDatedFilesHelper.ContainsAtLeastOneNotDatedSamplesFile(folderPath);
			}
			catch { }
			return false;
		}
	}
}
