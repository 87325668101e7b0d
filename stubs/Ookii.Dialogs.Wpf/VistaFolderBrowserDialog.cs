// Stand-in for the Ookii.Dialogs.Wpf package, which is not served here: the folder dialog hands
// on to Windows Forms' own.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public string Description { get; set; }
        public bool UseDescriptionForTitle { get; set; }
        public string SelectedPath { get; set; }

        public bool? ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Description })
            {
                var result = dialog.ShowDialog() == DialogResult.OK;
                SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
