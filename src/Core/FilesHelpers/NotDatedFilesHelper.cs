/*
 * Finds numbered day CSV files that carry no timestamps, in the root's NOTIME folder and in
 * AUTO_MOVED subfolders whose names match the managed timestamp pattern. It groups files with
 * consecutive numbers into blocks, each with a start number, file paths and a running sample
 * count. A block closes when a file has fewer than 17256 data lines, when the numbering breaks, or
 * at the last file. On closing, a block is dropped if any of its files has an .ignore marker;
 * otherwise its samples are loaded through PopulateSamples. ContainsAtLeastOneNotDatedSamplesFile
 * only checks whether such files exist.
 */
using DranoTra.Core.SamplesSupplier;
using CsvHelper;
using CsvHelper.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DranoTra.Core.FilesHelpers
{
	public class NotDatedFilesHelper
    {
		/// <summary>
		/// Returns the folder's top-level files named only by digits plus .csv, sorted by numeric
		/// value so that 10.csv follows 9.csv. A missing folder yields an empty list, and any
		/// failure is rethrown with a French prefix and the original as inner exception.
		/// </summary>
		public static IEnumerable<FileInfo> GetNotDatedSamplesFilesFromFolder(string folderPath)
		{
			var filesInfo = new List<FileInfo>();
			try
			{
				var samplesDirectory = new DirectoryInfo(folderPath);
				if (samplesDirectory.Exists)
				{
					var dayFileRegex = new Regex("^[0-9]*\\.csv$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
					filesInfo = samplesDirectory.EnumerateFiles("*.csv", SearchOption.TopDirectoryOnly).ToList();
					// Lower-casing lets a name such as 5.CSV pass the pattern.
					filesInfo = filesInfo.Where(x => dayFileRegex.IsMatch(x.Name.ToLower())).OrderBy(x => int.Parse(Path.GetFileNameWithoutExtension(x.Name))).ToList();
				}
				return filesInfo;
			}
			catch (Exception ex)
			{
				throw new Exception("Erreur lors de la lecture du dossier. " + ex.Message, ex);
			}
		}

		public static Task<List<NotDatedSamplesFilesBlockSupplier>> GetNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(string rootFolder)
		{
			// Runs the whole enumeration, including each kept block's PopulateSamples, on a
			// thread-pool task.
			return Task.Run(() => EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(rootFolder));
		}

		public static List<NotDatedSamplesFilesBlockSupplier> EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(string rootFolder)
		{
			// Blocks from NOTIME come first, then those of each AUTO_MOVED subfolder whose name
			// matches the managed pattern; other subfolders are skipped.
			var finalBlocks = GetNotDatedSamplesFilesBlockFromSpecificFolder(Path.Combine(rootFolder, FileHelpersConstants.FOLDER_NOTIME), rootFolder).ToList();
			var autoMovedDirectory = new DirectoryInfo(Path.Combine(rootFolder, FileHelpersConstants.FOLDER_NOTIME, FileHelpersConstants.FOLDER_AUTO_MOVED));
			if (autoMovedDirectory.Exists)
			{
				var subFolders = autoMovedDirectory.GetDirectories().ToList();
				var autoMovedSubFolderName = new Regex(FileHelpersConstants.SUBFOLDER_MANAGED_REGEX, RegexOptions.Compiled | RegexOptions.CultureInvariant);
				foreach (var subFolder in subFolders.Where(x => autoMovedSubFolderName.IsMatch(x.Name.ToLower())).ToList())
				{
					var filesBlocks = GetNotDatedSamplesFilesBlockFromSpecificFolder(subFolder.FullName, rootFolder);
					finalBlocks.AddRange(filesBlocks);
				}
			}
			return finalBlocks;
		}

		private static List<NotDatedSamplesFilesBlockSupplier> GetNotDatedSamplesFilesBlockFromSpecificFolder(string folderPath, string rootFolderPath)
		{
			var result = new List<NotDatedSamplesFilesBlockSupplier>();
			try
			{
				var files = GetNotDatedSamplesFilesFromFolder(folderPath).ToList();
				if (files.Count() > 0)
				{
					// Holds the open block and the number of its first file; the file expected
					// next is that number plus the count of files already added.
					NotDatedSamplesFilesBlockSupplier currentBlock = null;
					var fileStartedNumber = -1;
					for (var index = 0; index < files.Count(); index++)
					{
						var file = files[index];
						if (currentBlock == null)
						{
							fileStartedNumber = int.Parse(file.Name.ToLower().Replace(".csv", string.Empty));
							currentBlock = new NotDatedSamplesFilesBlockSupplier(fileStartedNumber, rootFolderPath);
						}
						// For example, a block started at 1.csv that already holds two paths
						// expects 3.csv next. A name with leading zeros, such as 07.csv, never
						// equals the rebuilt name and is not added.
						if (string.Format("{0}.csv", fileStartedNumber + currentBlock.FilePaths.Count) == file.Name.ToLower())
						{
							currentBlock.FilePaths.Add(file.FullName);
							var allLinesCount = File.ReadLines(file.FullName).Count();
							//la première ligne du fichier est la ligne des labels des données
							//la dernière ligne du fichier est une ligne vide
							if (allLinesCount >= 2)
							{
								// Removes the header and the trailing empty line; a file of 0 or 1
								// lines counts as is.
								allLinesCount -= 2;
							}
							currentBlock.SamplesCount += allLinesCount;
							// A file with fewer than 17256 data lines ends its block at once. For
							// example, with 1.csv at 17256 lines and 2.csv at 900, the block is
							// {1, 2}, and 3.csv starts a new one.
							if (allLinesCount < 17256)
							{
								CompleteBlock(ref currentBlock, result);
							}
							else if (index == files.Count() - 1)
							{
								// A last file that is full still has to close the open block, or
								// that block would never reach the result.
								CompleteBlock(ref currentBlock, result);
							}
						}
						else
						{
							// When the numbering breaks, for example 1, 2, 4, the block {1, 2}
							// closes. Stepping the index back then makes 4.csv the first file of a
							// new block.
							if (currentBlock.FilePaths.Count > 0)
							{
								CompleteBlock(ref currentBlock, result);
								index--;
							}
						}
					}
				}
				// Keeps only blocks whose FileCount is above zero.
				return result.Where(x => x.FileCount > 0).ToList();
			}
			catch (Exception ex)
			{
				throw new Exception("Erreur lors de l'énumération des fichiers sans horodatage." + Environment.NewLine + ex.Message, ex);
			}
		}

		/// <summary>
		/// Through ref, sets the caller's block to null, so the next file opens a new block even
		/// when this one is dropped. Only kept blocks are added to the result and get
		/// PopulateSamples.
		/// </summary>
		private static void CompleteBlock(ref NotDatedSamplesFilesBlockSupplier block, List<NotDatedSamplesFilesBlockSupplier> samplesFilesBlocks)
		{
			var exists = block.FilePaths.Any(x => File.Exists(x + FileHelpersConstants.FILE_IGNORE_EXTENSION));
			if (!exists)
			{
				samplesFilesBlocks.Add(block);
				block.PopulateSamples();
			}
			block = null;
		}

		/// <summary>
		/// Returns true at the first matching file, searching NOTIME and then the managed
		/// AUTO_MOVED subfolders. Files that have an .ignore marker still count here.
		/// </summary>
		public static bool ContainsAtLeastOneNotDatedSamplesFile(string rootFolderPath)
		{
			try
			{
				var noTimeDirectory = new DirectoryInfo(Path.Combine(rootFolderPath, FileHelpersConstants.FOLDER_NOTIME));
				if (noTimeDirectory.Exists)
				{
					if (GetNotDatedSamplesFilesFromFolder(noTimeDirectory.FullName).Any())
					{
						return true;
					}
					var autoMovedDirectory = new DirectoryInfo(Path.Combine(rootFolderPath, FileHelpersConstants.FOLDER_NOTIME, FileHelpersConstants.FOLDER_AUTO_MOVED));
					if (autoMovedDirectory.Exists)
					{
						var subFolders = autoMovedDirectory.GetDirectories().ToList();
						var autoMovedSubFolderName = new Regex(FileHelpersConstants.SUBFOLDER_MANAGED_REGEX, RegexOptions.Compiled | RegexOptions.CultureInvariant);
						foreach (var subFolder in subFolders.Where(x => autoMovedSubFolderName.IsMatch(x.Name.ToLower())).ToList())
						{
							if (GetNotDatedSamplesFilesFromFolder(subFolder.FullName).Any())
							{
								return true;
							}
						}
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				throw new Exception("Erreur lors de la détection des fichiers sans horodatage. " + ex.Message, ex);
			}
		}
	}
}
