/*
 * Exercises the card jobs end to end on throwaway folders made by Card: moving numbered undated
 * files, listing dated days and undated blocks, reading samples, statistics, timestamping and
 * browsing a temp copy. Each JobsTests test uses its own folder, while both WorkOnCopyTests tests
 * share the temp WorkOnCopy folder. The expected numbers follow Card's rows: undated CO2 is 400
 * plus i % 10, dated CO2 is 500 + i, and samples are 5 s apart.
 */
using DranoTra.Core.FilesHelpers;
using DranoTra.Core.SamplesSupplier;
using DranoTra.Core.Stats;
using DranoTra.DemoSamples;
using DranoTra.Utils;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DranoTra.Tests
{
    /// <summary>
    /// One test a job, through the calls that MainWindow and MainViewModel make.
    /// </summary>
    public class JobsTests
    {
        [Fact]
        public void BrowseFolder_MovesNumberedFilesThenListsDaysAndBlocks()
        {
            using var card = new Card();
            card.Dated("2026/11/20.csv", new DateTime(2026, 11, 20, 8, 0, 0), 10);
            card.Undated("NOTIME/1.csv", 3);
            card.Undated("NOTIME/2.csv", 4);

            // Relocate is expected to report 2, one for each numbered file. NOTIME is then left
            // with no loose files and with one subfolder under AUTO_MOVED whose name fits
            // SUBFOLDER_MANAGED_REGEX.
            Assert.Equal(2, RelocateNoTimeToAutoMovedHelper.Relocate(card.Root));
            Assert.Empty(Directory.GetFiles(card.Path("NOTIME")));
            var moved = Assert.Single(Directory.GetDirectories(card.Path("NOTIME", "AUTO_MOVED")));
            Assert.Matches(FileHelpersConstants.SUBFOLDER_MANAGED_REGEX, Path.GetFileName(moved));

            var days = DatedFilesHelper.GetDatedSamplesFilesFromRootFolder(card.Root);
            var blocks = NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(card.Root);
            Assert.Equal(new DateTime(2026, 11, 20), Assert.Single(days).StartDateTime);
            // Three rows fall short of a full file, so the first block ends after 1.csv and 2.csv
            // starts block n°2. The values 3 and 4 are the row counts of the two files.
            Assert.Equal(new[] { 3, 4 }, blocks.Select(x => x.SamplesCount));
            // The longer block holds 4 samples × 5 s = 20 s, which FormatDuration writes as
            // 00:00:20.
            Assert.Equal(TimeSpan.FromSeconds(20), blocks.OrderBy(x => x.Duration).Last().Duration);
            Assert.Equal("Enregistrement n°2 (1 fichier(s), durée 00:00:20)", blocks[1].ToString());
        }

        [Fact]
        public void OpenFile_GivesElapsedTimeFiveSecondsApart()
        {
            using var card = new Card();
            var file = new NotDatedSamplesFileSupplier(card.Undated("7.csv", 3));
            // Nothing is read before PopulateSamples, so the result is still null here.
            Assert.Null(file.SampleSupplierResult);

            file.PopulateSamples();

            // The elapsed time of each sample is its index × 5 s after DateTime.MinValue.
            Assert.Equal(new[] { 0, 5, 10 }, file.SampleSupplierResult.Samples.Select(x => (int)(x.DateTime - DateTime.MinValue).TotalSeconds));
            Assert.Equal(new[] { 400.0, 401, 402 }, file.SampleSupplierResult.Samples.Select(x => x.CO2));
            // Duration counts the 3 populated samples × 5 s = 15 s.
            Assert.Equal(TimeSpan.FromSeconds(15), file.Duration);
        }

        [Fact]
        public void DatedDay_ReadsItsSamplesWithTheirTimes()
        {
            using var card = new Card();
            var start = new DateTime(2026, 11, 20, 8, 0, 0);
            card.Dated("2026/11/20.csv", start, 3);
            var day = Assert.Single(DatedFilesHelper.GetDatedSamplesFilesFromRootFolder(card.Root));

            day.PopulateSamples();

            var sample = day.SampleSupplierResult.Samples[2];
            // The third row holds start + 2 × 5 s and CO2 500 + 2, both read from the file's own
            // columns.
            Assert.Equal((start.AddSeconds(10), 502.0, 21.5, 40.0), (sample.DateTime, sample.CO2, sample.Temperature, sample.Humidity));
            Assert.Equal("Enregistrement du " + start.ToLongDateString(), day.Title);
        }

        [Fact]
        public void Block_GoesOnPastAFullFileAndEndsAfterAShortOne()
        {
            using var card = new Card();
            // A file of 17256 rows counts as full, so the block carries on into 2.csv. Because
            // 2.csv is short, the block ends there and 3.csv forms a second block.
            card.Undated("NOTIME/1.csv", 17256);
            card.Undated("NOTIME/2.csv", 2, co2: 900);
            card.Undated("NOTIME/3.csv", 1);

            var blocks = NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(card.Root);

            Assert.Equal(new[] { 2, 1 }, blocks.Select(x => x.FileCount));
            // Samples are read here without calling PopulateSamples, so the enumerating helper is
            // expected to have filled them already.
            var samples = blocks[0].SampleSupplierResult.Samples;
            Assert.Equal(17258, blocks[0].SamplesCount);
            Assert.Equal(17258, samples.Count);
            // Index 17256 is the first row of 2.csv, whose CO2 of 900 comes from its co2 argument.
            Assert.Equal(900, samples[17256].CO2);
            // Elapsed times run on across files, so the 17258th sample sits at 17257 × 5 s.
            Assert.Equal(DateTime.MinValue.AddSeconds(17257 * 5), samples.Last().DateTime);
        }

        [Fact]
        public void Statistics_GiveMinimumMeanMaximumOrNothingForAnEmptyRecording()
        {
            using var card = new Card();
            var file = new NotDatedSamplesFileSupplier(card.Undated("1.csv", 3));
            file.PopulateSamples();

            var co2 = new StatsViewModel(file.SampleSupplierResult.Samples).Rows[0];
            // Rows of 400, 401 and 402 give a minimum of 400, a mean of 401 and a maximum of 402.
            Assert.Equal((400.0, 401.0, 402.0), (co2.Minimum.Value, co2.Mean.Value, co2.Maximum.Value));
            // With no samples, every row's values stay null.
            Assert.All(new StatsViewModel(Enumerable.Empty<Core.SampleDefinition>()).Rows, x => Assert.Null(x.Mean));
        }

        [Fact]
        public void Timestamp_WritesOneFilePerDayThenTheBlockIsGone()
        {
            using var card = new Card();
            card.Undated("NOTIME/1.csv", 5);
            var block = Assert.Single(NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(card.Root));
            // Stamping with no StartDate is expected to throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => TimeStamperHelper.Stamp(new TimeStamperViewModel(block)));

            // The start is 10 s before midnight: 23:59:50 and 23:59:55 fall on the 20th, and the
            // other three samples fall at 00:00:00, 00:00:05 and 00:00:10 on the 21st, giving two
            // day files.
            TimeStamperHelper.Stamp(new TimeStamperViewModel(block) { StartDate = new DateTime(2026, 11, 20, 23, 59, 50) });

            var days = DatedFilesHelper.GetDatedSamplesFilesFromRootFolder(card.Root);
            Assert.Equal(new[] { 20, 21 }, days.Select(x => x.StartDateTime.Day).OrderBy(x => x));
            // Stamped day files are expected under the TIMESTAMPED folder at the root.
            Assert.StartsWith(card.Path("TIMESTAMPED"), days[0].FilePath);
            days.ForEach(x => x.PopulateSamples());
            Assert.Equal(new[] { 50, 55, 0, 5, 10 }, days.OrderBy(x => x.StartDateTime).SelectMany(x => x.SampleSupplierResult.Samples).Select(x => x.DateTime.Second));
            // Once stamped, the block's files no longer list as an undated block.
            Assert.Empty(NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(card.Root));

            // The older one-class form stamps the same way, and the markers move with their files.
            Core.SamplesFilesHelper.TimeStamper(new TimeStamperViewModel(block) { StartDate = new DateTime(2026, 12, 1, 23, 59, 50) });
            // With a start at 23:59:50 on 1 December, the last three samples fall on the 2nd.
            var lastDay = DatedFilesHelper.GetDatedSamplesFilesFromRootFolder(card.Root).Single(x => x.StartDateTime.Day == 2);
            lastDay.PopulateSamples();
            // Those three samples sit at 0, 5 and 10 s past midnight.
            Assert.Equal(new[] { 0, 5, 10 }, lastDay.SampleSupplierResult.Samples.Select(x => x.DateTime.Second));
            // Relocate is then expected to report one moved file, and still no undated block is
            // listed.
            Assert.Equal(1, RelocateNoTimeToAutoMovedHelper.Relocate(card.Root));
            Assert.Empty(NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(card.Root));
        }
    }

    /// <summary>
    /// Both use the one WorkOnCopy folder of the temp folder, so they run one after the other.
    /// </summary>
    public class WorkOnCopyTests
    {
        [Fact]
        public void BrowseCopy_LeavesTheChosenFolderAsItWas()
        {
            using var card = new Card();
            card.Undated("NOTIME/1.csv", 3);
            card.Dated("2026/11/20.csv", new DateTime(2026, 11, 20), 2);
            // A leftover file is placed in WorkOnCopy first, to show that the copy step empties
            // the folder.
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), FileHelpersConstants.FOLDER_WORK_ON_COPY));
            File.WriteAllText(Path.Combine(Path.GetTempPath(), FileHelpersConstants.FOLDER_WORK_ON_COPY, "old.txt"), "");

            var copy = DirectoryHelper.GetCopyFromTempFolder(card.Root);
            // Relocate works only on the copy, so the card's NOTIME/1.csv stays where it was.
            Assert.Equal(1, RelocateNoTimeToAutoMovedHelper.Relocate(copy));

            Assert.False(File.Exists(Path.Combine(copy, "old.txt")));
            Assert.True(File.Exists(card.Path("NOTIME", "1.csv")));
            Assert.Single(DatedFilesHelper.GetDatedSamplesFilesFromRootFolder(copy));
            Assert.Single(NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(copy));
        }

        [Fact]
        public void DemoRecording_CopiedAndBrowsedGivesOneDayAndOneBlock()
        {
            // Copies the Exemple demo folder from beside the test binaries, which is expected to
            // hold one day of 100 samples and one undated block of 60.
            var copy = DirectoryHelper.GetCopyFromTempFolder(new DemoSampleDefinition { SubFolder = "Exemple" }.FolderName);

            Assert.Equal(1, RelocateNoTimeToAutoMovedHelper.Relocate(copy));
            var day = Assert.Single(DatedFilesHelper.GetDatedSamplesFilesFromRootFolder(copy));
            day.PopulateSamples();
            Assert.Equal(100, day.SampleSupplierResult.Samples.Count);
            Assert.Equal(60, Assert.Single(NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(copy)).SampleSupplierResult.Samples.Count);
        }
    }
}
