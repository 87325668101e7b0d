using DranoTra.Core.SamplesSupplier;
using System;

namespace DranoTra
{
    /// <summary>
    /// The undated block to timestamp and the start date chosen for its first sample.
    /// </summary>
    public class TimeStamperViewModel
    {
        public NotDatedSamplesFilesBlockSupplier NotDatedSamplesFilesBlockSupplier { get; private set; }

        public DateTime? StartDate { get; set; }

        public TimeStamperViewModel(NotDatedSamplesFilesBlockSupplier notDatedSamplesFilesBlockSupplier)
        {
            NotDatedSamplesFilesBlockSupplier = notDatedSamplesFilesBlockSupplier;
        }
    }
}
