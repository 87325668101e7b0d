using DranoTra.Core.FilesHelpers;
using System.IO;

namespace DranoTra.Utils
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Copies the folder, sub-folders included, into the WorkOnCopy folder of the temp folder,
        /// emptied first, and returns the copy's path.
        /// </summary>
        public static string GetCopyFromTempFolder(string folderPath)
        {
            var copy = new DirectoryInfo(Path.Combine(Path.GetTempPath(), FileHelpersConstants.FOLDER_WORK_ON_COPY));
            if (copy.Exists)
            {
                copy.Delete(true);
            }
            CopyFolder(new DirectoryInfo(folderPath), copy);
            return copy.FullName;
        }

        private static void CopyFolder(DirectoryInfo source, DirectoryInfo target)
        {
            target.Create();
            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name));
            }
            foreach (var folder in source.GetDirectories())
            {
                CopyFolder(folder, new DirectoryInfo(Path.Combine(target.FullName, folder.Name)));
            }
        }
    }
}
