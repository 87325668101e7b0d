/*
 * Finds, groups, relocates and time-stamps CSV sample files kept under a root folder, such as a
 * removable drive. Dated files are read from yyyy/MM/dd.csv trees, both in the root itself and in
 * each managed subfolder of TIMESTAMPED. Undated files are named N.csv and sit under NOTIME and
 * its AUTO_MOVED subfolders; they are chained into blocks of consecutive numbers. TimeStamper
 * writes one block out as dated files in a new TIMESTAMPED subfolder, then leaves .ignore markers
 * beside the source files so CompleteBlock keeps that block out of later scans.
 * RelocateNotimeToAutoMoved empties NOTIME into a new AUTO_MOVED subfolder, which the block scan
 * still visits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CsvHelper;
using DranoTra.Core.SamplesSupplier;
using System.Text.RegularExpressions;
using System.Globalization;

namespace DranoTra.Core
{
    public static class SamplesFilesHelper
    {
        public const string FOLDER_NOTIME = "NOTIME";
        public const string FOLDER_AUTO_MOVED = "AUTO_MOVED";
        public const string FOLDER_TIMESTAMPED = "TIMESTAMPED";
        /// <summary>
        /// Appended to a source file's full name, so the marker for 3.csv is 3.csv.ignore in the
        /// same folder.
        /// </summary>
        public const string FILE_IGNORE_EXTENSION = ".ignore";
        /// <summary>
        /// Folder names built from the format yyyy-MM-dd_HH-mm-ss-f, as RelocateNotimeToAutoMoved
        /// and TimeStamper write them, match this pattern. Subfolders of TIMESTAMPED or AUTO_MOVED
        /// that do not match are skipped by every subfolder scan here.
        /// </summary>
        public const string SUBFOLDER_MANAGED_REGEX = "^\\d{4}-(?<months>0[1-9]|1[0-2])-(?<days>0[1-9]|1[0-9]|2[0-9]|3[0-1])_(?<hours>0[0-9]|1[0-9]|2[0-3])-(?<minutes>0[0-9]|[1-5][0-9])-[0-9]{2}-[0-9]{1,2}$";

        #region Read
        /// <summary>
        /// Walks folderPath/yyyy/MM/dd.csv and builds one supplier per day file, dated from the
        /// three path parts. Only the top level of each month folder is read. Any failure is
        /// rethrown as a general exception with a French message, and so is a missing folderPath.
        /// </summary>
        private static List<DatedSamplesFileSupplier> GetDatedSamplesFilesFromSpecificFolder(string folderPath)
        {
            List<DatedSamplesFileSupplier> datedSamplesFilesSuppliers = new List<DatedSamplesFileSupplier>();

            try
            {
                DirectoryInfo di = new DirectoryInfo(folderPath);
                // The wildcard only narrows candidates by name length. The regex below keeps only
                // names made of exactly four digits, so int.Parse on the name cannot fail.
                IEnumerable<DirectoryInfo> yearFolders = di.EnumerateDirectories("????");

                Regex yearFolderRegex = new Regex("^\\d{4}$", RegexOptions.CultureInvariant | RegexOptions.Compiled);
                IEnumerable<DirectoryInfo> yearFoldersClean = yearFolders.Where(x => yearFolderRegex.IsMatch(x.Name));

                Regex monthFolderRegex = new Regex("^(0[1-9]|1[0-2])$", RegexOptions.CultureInvariant | RegexOptions.Compiled);
                foreach (DirectoryInfo yearFolderClean in yearFoldersClean)
                {
                    int year = int.Parse(yearFolderClean.Name);

                    foreach (var monthFolder in yearFolderClean.EnumerateDirectories("??").Where(x => monthFolderRegex.IsMatch(x.Name)))
                    {
                        int month = int.Parse(monthFolder.Name);
                        Regex dayFileRegex = new Regex("^(0[1-9]|1[0-9]|2[0-9]|3[0-1])\\.csv$", RegexOptions.CultureInvariant | RegexOptions.Compiled);

                        // Names are lowercased before matching, so 05.CSV is accepted like 05.csv.
                        foreach (var file in monthFolder.EnumerateFiles("??.csv", SearchOption.TopDirectoryOnly).Where(x => dayFileRegex.IsMatch(x.Name.ToLower())))
                        {
                            int day = int.Parse(file.Name.ToLower().Replace(".csv", ""));
                            // A name that passes the regex but is not a real date, such as
                            // 02/30.csv, makes the DateTime constructor throw. That error reaches
                            // the general catch below and aborts the whole read.
                            DatedSamplesFileSupplier dsfs = new DatedSamplesFileSupplier(file.FullName, new DateTime(year, month, day));

                            datedSamplesFilesSuppliers.Add(dsfs);
                        }
                    }
                }

                return datedSamplesFilesSuppliers;
            }
            catch (InvalidDataException exc)
            {
                // Both handlers wrap the original exception as the inner exception, so callers
                // still see the cause.
                throw new Exception("Le dossier sélectionné ne contient pas les données attendues.\r\n" + exc.Message, exc);
            }
            catch (Exception exc)
            {
                throw new Exception("Erreur lors de la lecture du dossier.\r\n" + exc.Message, exc);
            }


        }

        /// <summary>
        /// Collects dated files from the root first, then from each managed subfolder of
        /// TIMESTAMPED. A missing TIMESTAMPED folder is skipped, while a missing root throws from
        /// the inner scan.
        /// </summary>
        public static List<DatedSamplesFileSupplier> GetDatedSamplesFilesFromRootFolder(string rootFolderPath)
        {
            List<DatedSamplesFileSupplier> datedSamplesFilesSuppliers = new List<DatedSamplesFileSupplier>();

            List<DatedSamplesFileSupplier> fromRootFolder = GetDatedSamplesFilesFromSpecificFolder(rootFolderPath);
            datedSamplesFilesSuppliers.AddRange(fromRootFolder);

            DirectoryInfo directoryTimestamped = new DirectoryInfo(Path.Combine(rootFolderPath, FOLDER_TIMESTAMPED));
            if (directoryTimestamped.Exists)
            {
                List<DirectoryInfo> timestampedSubFolders = directoryTimestamped.GetDirectories().ToList();
                Regex timestampedSubFolderName = new Regex(SUBFOLDER_MANAGED_REGEX, RegexOptions.CultureInvariant | RegexOptions.Compiled);
                foreach (DirectoryInfo subFolder in timestampedSubFolders.Where(x => timestampedSubFolderName.IsMatch(x.Name.ToLower())).ToList())
                {
                    List<DatedSamplesFileSupplier> fromTimestampedSubFolders = GetDatedSamplesFilesFromSpecificFolder(subFolder.FullName);
                    datedSamplesFilesSuppliers.AddRange(fromTimestampedSubFolders);
                }
            }
            return datedSamplesFilesSuppliers;
        }
        #endregion Read

        #region NotTimeStampedFiles
        /// <summary>
        /// Returns the N.csv files at the top of folderPath in numeric order, or an empty list if
        /// the folder does not exist.
        /// </summary>
        private static IEnumerable<FileInfo> GetNotDatedSamplesFilesFromFolder(string folderPath)
        {
            List<FileInfo> result = new List<FileInfo>();

            try
            {
                DirectoryInfo di = new DirectoryInfo(folderPath);
                if (di.Exists)
                {
                    Regex dayFileRegex = new Regex("^[0-9]*\\.csv$", RegexOptions.CultureInvariant | RegexOptions.Compiled);
                    result = di.EnumerateFiles("*.csv", SearchOption.TopDirectoryOnly).ToList();
                    // Sorting parses the number, so 1.csv, 2.csv and 10.csv come out in that order
                    // rather than the text order 1, 10, 2.
                    result = result.Where(x => dayFileRegex.IsMatch(x.Name.ToLower())).OrderBy(x => int.Parse(Path.GetFileNameWithoutExtension(x.Name))).ToList();
                }
                return result;
            }
            catch (Exception exc)
            {
                throw new Exception("Erreur lors de la lecture du dossier. " + exc.Message, exc);
            }
        }

        /// <summary>
        /// Builds blocks from NOTIME, then from each managed AUTO_MOVED subfolder. Every block is
        /// given rootFolder, so TimeStamper writes its output under this root's TIMESTAMPED folder
        /// whichever subfolder the files came from.
        /// </summary>
        public static List<NotDatedSamplesFilesBlockSupplier> GetNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(string rootFolder)
        {
            List<NotDatedSamplesFilesBlockSupplier> result = GetNotDatedSamplesFilesBlockFromSpecificFolder(Path.Combine(rootFolder, FOLDER_NOTIME), rootFolder).ToList();

            DirectoryInfo directoryAutoMoved = new DirectoryInfo(Path.Combine(rootFolder, FOLDER_NOTIME, FOLDER_AUTO_MOVED));
            if (directoryAutoMoved.Exists)
            {
                List<DirectoryInfo> autoMovedSubFolders = directoryAutoMoved.GetDirectories().ToList();
                Regex autoMovedSubFolderName = new Regex(SUBFOLDER_MANAGED_REGEX, RegexOptions.CultureInvariant | RegexOptions.Compiled);
                foreach (DirectoryInfo subFolder in autoMovedSubFolders.Where(x => autoMovedSubFolderName.IsMatch(x.Name.ToLower())).ToList())
                {
                    List<NotDatedSamplesFilesBlockSupplier> fromAutoMovedSubFolders = GetNotDatedSamplesFilesBlockFromSpecificFolder(subFolder.FullName, rootFolder);
                    result.AddRange(fromAutoMovedSubFolders);
                }
            }
            return result;
        }

        /// <summary>
        /// Splits the sorted undated files into runs of consecutive numbers and adds up each run's
        /// sample count. A completed block is only added to the result when none of its files has
        /// an .ignore marker.
        /// </summary>
        private static List<NotDatedSamplesFilesBlockSupplier> GetNotDatedSamplesFilesBlockFromSpecificFolder(string folderPath, string rootFolderPath)
        {
            List<NotDatedSamplesFilesBlockSupplier> notDatedSamplesFilesBlockSuppliers = new List<NotDatedSamplesFilesBlockSupplier>();

            try
            {
                List<FileInfo> files = GetNotDatedSamplesFilesFromFolder(folderPath).ToList();

                if (files.Count() > 0)
                {
                    NotDatedSamplesFilesBlockSupplier samplesFilesBlock = null;
                    // The block's first number; the file expected next is this value plus the
                    // number of files already in the block.
                    int expectedDayFileNumber = -1;

                    for (int i = 0; i < files.Count(); i++)
                    {
                        FileInfo fileInfo = files[i];

                        if (samplesFilesBlock == null) // new block
                        {
                            // The first file always matches, because the block is still empty and
                            // the expected name is rebuilt from that same file's number.
                            expectedDayFileNumber = int.Parse(fileInfo.Name.ToLower().Replace(".csv", ""));
                            samplesFilesBlock = new NotDatedSamplesFilesBlockSupplier(expectedDayFileNumber, rootFolderPath);
                        }

                        // Example: with 4.csv, 5.csv and 7.csv, the block starts at 4 and 5.csv
                        // equals 4 + 1. 7.csv is compared with 4 + 2 = 6, fails, and goes to the
                        // else branch.
                        if ($"{expectedDayFileNumber + samplesFilesBlock.FilePaths.Count}.csv" == fileInfo.Name.ToLower()) // match to an existing sequence
                        {
                            samplesFilesBlock.FilePaths.Add(fileInfo.FullName);
                            int lastFileLinesCount = File.ReadLines(fileInfo.FullName).Count();
                            // Two lines per file are not counted as samples. A file with fewer
                            // than two lines counts all of its lines.
                            if (lastFileLinesCount >= 2) lastFileLinesCount -= 2;
                            samplesFilesBlock.SamplesCount += lastFileLinesCount;

                            // A file with fewer than 17268 counted samples ends its block even if
                            // the next number follows. The following file then starts a new block.
                            if (lastFileLinesCount < 17268) // last file with potential samples (too short) add the block
                                CompleteBlock(ref samplesFilesBlock, notDatedSamplesFilesBlockSuppliers);
                            else if (i == files.Count() - 1) // last file in folder, so add the block
                                CompleteBlock(ref samplesFilesBlock, notDatedSamplesFilesBlockSuppliers);
                        }
                        else
                        {
                            if (samplesFilesBlock.FilePaths.Count > 0)
                            {
                                CompleteBlock(ref samplesFilesBlock, notDatedSamplesFilesBlockSuppliers);
                                // Stepping back makes the loop handle the unmatched file again. At
                                // that point the block is null, so that file starts the next
                                // block. In the example, 7.csv becomes a block of its own and is
                                // completed as the last file.
                                i--;
                            }
                        }
                    }
                }

                // Blocks with a FileCount of zero are dropped from the result.
                return notDatedSamplesFilesBlockSuppliers.Where(x => x.FileCount > 0).ToList();
            }
            catch (Exception exc)
            {
                throw new Exception("Erreur lors de l'énumération des fichiers sans horodatage.\r\n" + exc.Message, exc);
            }
        }

        /// <summary>
        /// Adds the block to the list and populates its samples, unless any of its files has an
        /// .ignore marker. The caller's variable is always set to null, which makes the next file
        /// in the loop open a new block.
        /// </summary>
        private static void CompleteBlock(ref NotDatedSamplesFilesBlockSupplier block, List<NotDatedSamplesFilesBlockSupplier> samplesFilesBlocks)
        {
            if (!block.FilePaths.Any(x => File.Exists(x + SamplesFilesHelper.FILE_IGNORE_EXTENSION)))
            {
                samplesFilesBlocks.Add(block);
                block.PopulateSamples();
            }
            block = null;
        }

        /// <summary>
        /// Returns false on any exception instead of throwing, which lets it serve as a filter over
        /// drives. It tries undated files first and reads dated files only if none are found.
        /// </summary>
        public static bool ContainsAtLeastOneSamplesFile(string folderPath)
        {
            try
            {
                if (ContainsAtLeastOneNotDatedSamplesFile(folderPath))
                    return true;
                return GetDatedSamplesFilesFromRootFolder(folderPath).Count > 0;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Only looks for numeric CSV names. It does not check .ignore markers, so a folder whose
        /// only files are already stamped still counts.
        /// </summary>
        private static bool ContainsAtLeastOneNotDatedSamplesFile(string rootFolderPath)
        {
            try
            {
                DirectoryInfo directoryNoTime = new DirectoryInfo(Path.Combine(rootFolderPath, FOLDER_NOTIME));
                if (directoryNoTime.Exists)
                {
                    if (GetNotDatedSamplesFilesFromFolder(directoryNoTime.FullName).Any())
                        return true;

                    DirectoryInfo directoryAutoMoved = new DirectoryInfo(Path.Combine(rootFolderPath, FOLDER_NOTIME, FOLDER_AUTO_MOVED));
                    if (directoryAutoMoved.Exists)
                    {
                        List<DirectoryInfo> autoMovedSubFolders = directoryAutoMoved.GetDirectories().ToList();
                        Regex autoMovedSubFolderName = new Regex(SUBFOLDER_MANAGED_REGEX, RegexOptions.CultureInvariant | RegexOptions.Compiled);
                        foreach (DirectoryInfo subFolder in autoMovedSubFolders.Where(x => autoMovedSubFolderName.IsMatch(x.Name.ToLower())).ToList())
                        {
                            if (GetNotDatedSamplesFilesFromFolder(subFolder.FullName).Any())
                                return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception exc)
            {
                throw new Exception("Erreur lors de la détection des fichiers sans horodatage. " + exc.Message, exc);
            }
        }
        #endregion NotTimeStampedFiles

        #region Drives
        /// <summary>
        /// Lazy: the drives are scanned each time the result is enumerated. IsReady is tested
        /// before any folder on the drive is read.
        /// </summary>
        public static IEnumerable<DriveInfo> EnumerateRemovableDriveContainingSamplesFiles()
            => DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Removable && x.IsReady && SamplesFilesHelper.ContainsAtLeastOneSamplesFile(x.Name));
        #endregion Drives

        #region Write
        /// <summary>
        /// Moves every N.csv file from NOTIME into a new AUTO_MOVED/&lt;timestamp&gt; folder and
        /// returns how many were moved. If a move fails partway, the files already moved stay where
        /// they are.
        /// </summary>
        public static int RelocateNotimeToAutoMoved(string rootFolderPath)
        {
            try
            {
                DirectoryInfo directoryNoTime = new DirectoryInfo(Path.Combine(rootFolderPath, FOLDER_NOTIME));
                IEnumerable<FileInfo> files = GetNotDatedSamplesFilesFromFolder(directoryNoTime.FullName);

                // When nothing is found, including when NOTIME is missing, no folders are created
                // and 0 is returned.
                if (files.Count() > 0)
                {
                    DirectoryInfo directoryAutoMoved = new DirectoryInfo(Path.Combine(directoryNoTime.FullName, FOLDER_AUTO_MOVED));

                    try
                    {
                        if (!directoryAutoMoved.Exists)
                            directoryAutoMoved.Create();
                    }
                    catch (Exception exc)
                    {
                        throw new Exception("Une erreur a été rencontrée lors de la création du dossier 'AUTO_MOVED', la carte est-elle en lecture seule ?\r\n" + exc.Message, exc);
                    }

                    // Local time down to tenths of a second. The resulting name matches
                    // SUBFOLDER_MANAGED_REGEX, so later block scans pick the folder up.
                    string timeStampName = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-f");
                    DirectoryInfo directoryTimestamped = new DirectoryInfo(Path.Combine(directoryAutoMoved.FullName, timeStampName));

                    try
                    {
                        if (!directoryTimestamped.Exists)
                            directoryTimestamped.Create();
                    }
                    catch (Exception exc)
                    {
                        throw new Exception("Une erreur a été rencontrée lors de la création du dossier timestamp '" + timeStampName + "', la carte est-elle en lecture seule ?\r\n" + exc.Message, exc);
                    }


                    foreach (FileInfo file in files)
                    {
                        string newName = Path.Combine(directoryTimestamped.FullName, file.Name);
                        // A stamped file's ignore marker goes with it, so its block stays stamped.
                        FileInfo ignoreMarker = new FileInfo(file.FullName + FILE_IGNORE_EXTENSION);
                        // MoveTo points the FileInfo at its new location. For this reason the
                        // marker's path is built from the old name beforehand.
                        file.MoveTo(newName);
                        if (ignoreMarker.Exists)
                            ignoreMarker.MoveTo(newName + FILE_IGNORE_EXTENSION);
                    }
                }

                // files is a list captured before the moves, so this counts what was moved rather
                // than what is left in NOTIME.
                return files.Count();
            }
            catch (Exception exc)
            {
                throw new Exception("Erreur lors de la relocalisation des fichiers sans horodatage.\r\n" + exc.Message, exc);
            }
        }

        /// <summary>
        /// Dates every sample of the chosen block from StartDate, writes one CSV per calendar day,
        /// then marks each source file as ignored. StartDate must have a value, otherwise .Value
        /// throws before anything is written. If the block has no samples, no CSV is written but
        /// the markers are still created.
        /// </summary>
        public static void TimeStamper(TimeStamperViewModel timeStamperViewModel)
        {
            // This folder is not created here. SaveTimeStampedToFile creates it together with the
            // year and month folders beneath it.
            DirectoryInfo directoryTimestamped = new DirectoryInfo(Path.Combine(timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.RootFolderPath, FOLDER_TIMESTAMPED, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-f")));

            List<SampleDefinition> currentSamples = new List<SampleDefinition>();
            for (int i = 0; i < timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.SampleSupplierResult.Samples.Count; i++)
            {
                SampleDefinition item = timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.SampleSupplierResult.Samples[i];
                // Overwrites the DateTime on the block's own sample objects, spacing them one
                // sample period apart.
                item.DateTime = timeStamperViewModel.StartDate.Value.AddSeconds(i * BaseSamplesSupplier.SAMPLE_PERIOD_SECONDS);

                if (i == 0)
                {
                    currentSamples.Add(item);
                }
                else
                {
                    // The previous sample was re-dated in the previous iteration, so this compares
                    // new dates. Example: if samples 0–9 fall on one day and sample 10 on the
                    // next, sample 10 writes 0–9 to the first day's file and starts a new list.
                    DateTime previousDate = timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.SampleSupplierResult.Samples[i - 1].DateTime.Date;
                    if (item.DateTime.Date != previousDate)
                    {
                        SaveTimeStampedToFile(currentSamples, directoryTimestamped.FullName);
                        currentSamples = new List<SampleDefinition>();
                    }

                    currentSamples.Add(item);
                }

                // The last sample, already added, closes the last day's file.
                if (i == timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.SampleSupplierResult.Samples.Count - 1)
                {
                    SaveTimeStampedToFile(currentSamples, directoryTimestamped.FullName);
                }
            }

            // The markers are created only after all day files are written, so an exception while
            // writing leaves the block unmarked.
            for (int i = 0; i < timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.FilePaths.Count; i++)
            {
                string oldPath = new FileInfo(timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.FilePaths[i]).FullName;
                FileInfo fi = new FileInfo(oldPath + FILE_IGNORE_EXTENSION);
                // The marker's existence is all CompleteBlock checks.
                fi.Create().Dispose();
            }
        }

        /// <summary>
        /// Writes samples to folder/yyyy/MM/dd.csv, using the date of the first sample. It writes
        /// nothing for a null or empty list.
        /// </summary>
        private static void SaveTimeStampedToFile(List<SampleDefinition> samples, string folder)
        {
            DateTime? sampleDate = samples?.FirstOrDefault()?.DateTime.Date;
            if (sampleDate.HasValue)
            {
                // This layout and the two-digit dd name match what
                // GetDatedSamplesFilesFromSpecificFolder reads back.
                DirectoryInfo fileDirectory = new DirectoryInfo(Path.Combine(folder, sampleDate.Value.ToString("yyyy"), sampleDate.Value.ToString("MM")));

                if (!fileDirectory.Exists)
                    fileDirectory.Create();

                // StreamWriter replaces an existing file of the same name rather than appending to
                // it.
                using (StreamWriter writer = new StreamWriter(Path.Combine(fileDirectory.FullName, sampleDate.Value.ToString("dd") + ".csv")))
                using (var csv = new CsvWriter(writer))
                {
                    csv.Configuration.Delimiter = ",";
                    // The invariant culture keeps numbers and dates in the same format whatever
                    // the culture of the machine, so they do not clash with the comma delimiter.
                    csv.Configuration.CultureInfo = CultureInfo.InvariantCulture;
                    csv.WriteRecords(samples);
                }
            }
        }
        #endregion Write
    }
}
