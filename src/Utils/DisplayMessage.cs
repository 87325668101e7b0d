/*
 * Shows information, warnings and errors as message boxes owned by the given window. Each box has
 * only an OK button, with a French caption and an icon fitting its level.
 */
using System.Windows;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace DranoTra.Utils
{
    public static class DisplayMessage
    {
        public static void DisplayInfo(Window owner, string text)
        {
            MessageBox.Show(owner, text, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void DisplayWarning(Window owner, string text)
        {
            MessageBox.Show(owner, text, "Attention", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void DisplayError(Window owner, string text)
        {
            MessageBox.Show(owner, text, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
