/*
 * Moves every numbered day CSV out of the root's NOTIME folder into a new AUTO_MOVED subfolder
 * named from the current time, creating folders as needed. It returns the number of files found.
 * The subfolder name matches the managed pattern, so NotDatedFilesHelper lists these files again.
 * Errors are rethrown with French messages that wrap the original.
 */
using System;
using System.IO;
using System.Linq;

namespace DranoTra.Core.FilesHelpers
{
    public static class RelocateNoTimeToAutoMovedHelper
	{
		public static int Relocate(string rootFolderPath)
		{
			try
			{
				var notTimeDir = new DirectoryInfo(Path.Combine(rootFolderPath, FileHelpersConstants.FOLDER_NOTIME));
				var notDatedFilesToRelocate = NotDatedFilesHelper.GetNotDatedSamplesFilesFromFolder(notTimeDir.FullName);
				// With no files, no folder is created and 0 is returned.
				if (notDatedFilesToRelocate.Count() > 0)
				{
					var autoMovedDir = new DirectoryInfo(Path.Combine(notTimeDir.FullName, FileHelpersConstants.FOLDER_AUTO_MOVED));
					try
					{
						if (!autoMovedDir.Exists)
						{
							autoMovedDir.Create();
						}
					}
					catch (Exception exCreateDir)
					{
						throw new Exception("Une erreur a été rencontrée lors de la création du dossier '" + FileHelpersConstants.FOLDER_AUTO_MOVED + "', la carte est-elle en lecture seule ?" + Environment.NewLine + exCreateDir.Message, exCreateDir);
					}
					// The name has tenths of a second, so runs within the same tenth share one
					// folder through the Exists check.
					var timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-f");
					var relocateDir = new DirectoryInfo(Path.Combine(autoMovedDir.FullName, timeStamp));
					try
					{
						if (!relocateDir.Exists)
						{
							relocateDir.Create();
						}
					}
					catch (Exception exCreateDir)
					{
						throw new Exception("Une erreur a été rencontrée lors de la création du dossier timestamp '" + timeStamp + "', la carte est-elle en lecture seule ?" + Environment.NewLine + exCreateDir.Message, exCreateDir);
					}
					foreach (var fileToRelocate in notDatedFilesToRelocate)
					{
						var newFullPath = Path.Combine(relocateDir.FullName, fileToRelocate.Name);
						// A stamped file's ignore marker goes with it, so its block stays stamped.
						var ignoreMarker = new FileInfo(fileToRelocate.FullName + FileHelpersConstants.FILE_IGNORE_EXTENSION);
						// Files already moved stay moved if a later move throws.
						fileToRelocate.MoveTo(newFullPath);
						// The marker is checked before its file moves, so one present then follows
						// to the new path.
						if (ignoreMarker.Exists)
						{
							ignoreMarker.MoveTo(newFullPath + FileHelpersConstants.FILE_IGNORE_EXTENSION);
						}
					}
				}
				// Counts the files found in NOTIME, not files confirmed moved.
				return notDatedFilesToRelocate.Count();
			}
			catch (Exception ex)
			{
				throw new Exception("Erreur lors de la relocalisation des fichiers sans horodatage." + Environment.NewLine + ex.Message, ex);
			}
		}
	}
}
