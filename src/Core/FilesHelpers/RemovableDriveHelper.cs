using System.Collections.Generic;
using System.IO;

namespace DranoTra.Core.FilesHelpers
{
	/// <summary>
	/// Memory cards holding recordings; the search stands in the older
	/// DranoTra.Core.SamplesFilesHelper.
	/// </summary>
	public static class RemovableDriveHelper
	{
		public static IEnumerable<DriveInfo> EnumerateRemovableDriveContainingSamplesFiles()
		{
			return Core.SamplesFilesHelper.EnumerateRemovableDriveContainingSamplesFiles();
		}
	}
}
