/*
 * Gives timestamps to one not-dated block's samples, starting from the view model's start date and
 * spaced by the supplier's sample period. It writes them as one CSV per calendar day under
 * TIMESTAMPED/run-time/yyyy/MM/dd.csv. It then creates an .ignore marker beside each source file,
 * so enumeration no longer offers the block.
 */
using CsvHelper;
using CsvHelper.Configuration;
using DranoTra.Core.SamplesSupplier;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DranoTra.Core.FilesHelpers
{
	public static class TimeStamperHelper
	{
		public static void Stamp(TimeStamperViewModel timeStamperViewModel)
		{
			var folder = new DirectoryInfo(Path.Combine(timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.RootFolderPath, FileHelpersConstants.FOLDER_TIMESTAMPED, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-f")));
			var samples = new List<SampleDefinition>();
			for (var index = 0; index < timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.SampleSupplierResult.Samples.Count; index++)
			{
				var sample = timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.SampleSupplierResult.Samples[index];
				// Sample n lands at StartDate plus n periods and is changed in place in the
				// supplier's list. StartDate must hold a value.
				sample.DateTime = timeStamperViewModel.StartDate.Value.AddSeconds(index * BaseSamplesSupplier.SAMPLE_PERIOD_SECONDS);
				if (index == 0)
				{
					//first sample
					samples.Add(sample);
				}
				else
				{
					//all other samples
					var previousSample = timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.SampleSupplierResult.Samples[index - 1];
					// The previous sample's DateTime was set in the previous pass, so comparing
					// dates finds the midnight crossing that starts a new file.
					var previousDateTime = previousSample.DateTime.Date;
					if (sample.DateTime.Date != previousDateTime)
					{
						//new day, save file time to change file
						SaveTimeStampedToFile(samples, folder.FullName);
						samples = new List<SampleDefinition>();
					}
					samples.Add(sample);
				}
				// With a single sample, index 0 both adds and saves it. An empty list writes
				// nothing but still creates the markers.
				if (index == timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.SampleSupplierResult.Samples.Count - 1)
				{
					//last sample save file
					SaveTimeStampedToFile(samples, folder.FullName);
				}
			}
			for (var index = 0; index < timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.FilePaths.Count; index++)
			{
				//indique que le fichier fait partie des fichiers déjà horodatés, celui-ci ne sera plus proposé pour horodatage			
				var oldFileInfo = new FileInfo(timeStamperViewModel.NotDatedSamplesFilesBlockSupplier.FilePaths[index] + FileHelpersConstants.FILE_IGNORE_EXTENSION);
				// Creates an empty marker and releases its handle at once.
				oldFileInfo.Create().Dispose();
			}
		}

		private static void SaveTimeStampedToFile(List<SampleDefinition> samples, string folder)
		{
			// A null or empty list gives a null date, so nothing is written.
			var date = samples?.FirstOrDefault()?.DateTime.Date;
			if (date != null)
			{
				// Creating the month folder also creates the run and year folders above it.
				var yearFolder = new DirectoryInfo(Path.Combine(folder, date.Value.ToString("yyyy"), date.Value.ToString("MM")));
				if (!yearFolder.Exists)
				{
					yearFolder.Create();
				}
				// An existing dd.csv is overwritten.
				using (var sw = new StreamWriter(Path.Combine(yearFolder.FullName, date.Value.ToString("dd") + ".csv")))
				{
					using (var csvWriter = new CsvWriter(sw))
					{
						csvWriter.Configuration.Delimiter = ",";
						// Invariant culture keeps numbers formatted with a dot, whatever the
						// machine locale.
						csvWriter.Configuration.CultureInfo = CultureInfo.InvariantCulture;
						csvWriter.WriteRecords(samples);
					}
				}
			}
		}
	}
}
