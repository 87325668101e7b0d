using DranoTra.Core.FilesHelpers;
using System;
using System.IO;

namespace DranoTra.DemoSamples
{
    /// <summary>
    /// A demo recording shipped in the DemoSamples folder beside the program.
    /// </summary>
    public class DemoSampleDefinition
    {
        public string SubFolder { get; set; }

        public string FolderName => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileHelpersConstants.FOLDER_DEMO_SAMPLES, SubFolder);
    }
}
