using DranoTra.Core.FilesHelpers;
using DranoTra.Utils;
using System;
using System.Windows;

namespace DranoTra
{
    /// <summary>
    /// Asks the start date of an undated block and timestamps it; closes with true once done.
    /// </summary>
    public partial class TimeStamperWindow
    {
        public TimeStamperWindow(TimeStamperViewModel timeStamperViewModel)
        {
            InitializeComponent();
            DataContext = timeStamperViewModel;
        }

        /// <summary>
        /// An error, such as no start date chosen, is shown and the window stays open.
        /// </summary>
        private void StampButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TimeStamperHelper.Stamp((TimeStamperViewModel)DataContext);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                DisplayMessage.DisplayError(this, $"L'enregistrement n'a pas pu être horodaté.{Environment.NewLine}{ex.Message}");
            }
        }
    }
}
