/*
 * Pins down, through temporary card folders, how the helpers find sample files and group undated
 * ones into blocks. Each test builds a fresh Card, lays out files under its Root, and asserts what
 * the enumerators or the relocation return.
 */
using DranoTra.Core.FilesHelpers;
using System;
using System.Linq;
using Xunit;

namespace DranoTra.Tests
{
    /// <summary>
    /// The rules that browsing a card rests on.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void GapInNumbering_StartsANewBlockAfterAFullFile()
        {
            using var card = new Card();
            // Files 1 and 3 have no file 2 between them, and the assert expects two blocks of
            // 17256 and 2 samples rather than one merged block.
            card.Undated("NOTIME/1.csv", 17256);
            card.Undated("NOTIME/3.csv", 2);

            var blocks = NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(card.Root);

            Assert.Equal(new[] { 17256, 2 }, blocks.Select(x => x.SamplesCount));
        }

        [Fact]
        public void IgnoreMarker_DropsTheWholeBlock()
        {
            using var card = new Card();
            // Files 1 and 2 are consecutive, so they form one block; a marker on file 2 alone is
            // enough to drop file 1 too, leaving nothing.
            card.Undated("NOTIME/1.csv", 17256);
            card.Undated("NOTIME/2.csv", 2);
            card.Write("NOTIME/2.csv.ignore", "");

            Assert.Empty(NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(card.Root));
        }

        [Fact]
        public void OlderRelocation_MovesIgnoreMarkersWithTheirFiles()
        {
            using var card = new Card();
            card.Undated("NOTIME/1.csv", 2);
            card.Write("NOTIME/1.csv.ignore", "");

            // The relocation reports one file moved, and the empty enumeration afterwards shows
            // the marker still applies at the new location.
            Assert.Equal(1, Core.SamplesFilesHelper.RelocateNotimeToAutoMoved(card.Root));

            Assert.Empty(NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(card.Root));
        }

        [Fact]
        public void AutoMovedSubfolders_OnlyThoseNamedLikeAStampAreScanned()
        {
            using var card = new Card();
            // A folder named backup does not count as a sample location, so the card reads as
            // empty until a stamp-named folder appears.
            card.Undated("NOTIME/AUTO_MOVED/backup/1.csv", 2);
            Assert.False(SamplesFilesHelper.ContainsAtLeastOneSamplesFile(card.Root));

            card.Undated("NOTIME/AUTO_MOVED/2026-11-20_23-59-50-3/4.csv", 2);

            Assert.True(SamplesFilesHelper.ContainsAtLeastOneSamplesFile(card.Root));
            var block = Assert.Single(NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(card.Root));
            Assert.EndsWith("4.csv", Assert.Single(block.FilePaths));
        }

        [Fact]
        public void DatedFiles_OnlyValidYearMonthDayNamesAreListed()
        {
            using var card = new Card();
            // Each name breaks one rule: month 13, day 32, a one-digit day, a non-digit year, and
            // a non-stamp folder under TIMESTAMPED.
            foreach (var name in new[] { "2026/13/01.csv", "2026/11/32.csv", "2026/11/1.csv", "20x6/11/01.csv", "TIMESTAMPED/backup/2026/11/02.csv" })
            {
                card.Dated(name, new DateTime(2026, 11, 1), 1);
            }
            Assert.False(SamplesFilesHelper.ContainsAtLeastOneSamplesFile(card.Root));

            card.Dated("TIMESTAMPED/2026-11-20_23-59-50-3/2026/11/03.csv", new DateTime(2026, 11, 3), 1);

            Assert.Equal(new DateTime(2026, 11, 3), Assert.Single(DatedFilesHelper.GetDatedSamplesFilesFromRootFolder(card.Root)).StartDateTime);
        }

        [Fact]
        public void MalformedCsv_StopsTheBrowseWithAFrenchError()
        {
            using var card = new Card();
            // The CO2 value abc is not a number, and the error must name the offending file.
            card.Write("NOTIME/1.csv", "CO2,Temperature,Humidity\nabc,20.5,45\n\n");

            var error = Assert.Throws<Exception>(() => NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(card.Root));

            Assert.StartsWith("Erreur lors de l'énumération des fichiers sans horodatage.", error.Message);
            Assert.Contains("1.csv", error.Message);
        }
    }
}
