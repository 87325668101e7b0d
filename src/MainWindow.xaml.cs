/*
 * Main window of a WPF viewer that finds recorded sample files in a folder, on a removable drive
 * or in a single file, and plots them through MainViewModel, which the window also uses as the
 * source of its bindings. Drives come from three places: a window-message hook that notices new
 * volumes, a detect command, and a scan run once the window has first rendered; all of them end in
 * BrowseForSamplesFiles. That method fills the view model's dated and undated lists, refreshes the
 * calendar's day highlighting, then picks a recording by changing the calendar or list selection,
 * whose handlers do the plotting. _lastBrowsedFolder carries the last browsed path to the
 * timestamping command, which browses it again once a timestamp is saved.
 */
using AutoUpdaterDotNET;
using DranoTra.Core.FilesHelpers;
using DranoTra.Core.SamplesSupplier;
using DranoTra.DemoSamples;
using DranoTra.ValueConverters;
using LiveCharts.Wpf;
using Ookii.Dialogs.Wpf;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DranoTra.Utils;
using DranoTra.Utils.USB;
using HwndSource = System.Windows.Interop.HwndSource;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace DranoTra
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : INotifyPropertyChanged
    {
        #region Fields/Properties

        private const Int32 WM_DEVICECHANGE = 0x0219; // Device change event
        private const Int32 DBT_DEVTYP_VOLUME = 0x00000002; // 2 = volume
        private const Int32 DBT_DEVICEARRIVAL = 0x8000; // new media arrived
        private const Int32 DBT_DEVICEQUERYREMOVE = 0x8001; // about to remove
        private const Int32 DBT_DEVICEREMOVECOMPLETE = 0x8004; // device removed

        /// <summary>
        /// The field target puts NonSerialized on the compiler-generated backing field of the
        /// event, because the attribute cannot be applied to the event itself.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling member's name, so the MainViewModel setter raises
        /// "MainViewModel" without passing a string.
        /// </summary>
        protected virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private MainViewModel _mainViewModel;
        /// <summary>
        /// Raises a change notification when the view model is replaced, so bindings that go
        /// through DataContext = this pick up the new instance.
        /// </summary>
        public MainViewModel MainViewModel
        {
            get => _mainViewModel;
            set
            {
                _mainViewModel = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Set at the start of each BrowseForSamplesFiles call, even if that call later fails; the
        /// timestamp command browses this path again. It stays null until the first browse.
        /// </summary>
        private String _lastBrowsedFolder;

        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first so that MainChart and the other named controls exist.
        /// The view model is created before DataContext is set so that the first binding pass
        /// already finds it.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            MainViewModel = new MainViewModel();
            // The window is its own binding source, so XAML reaches the view model, the commands
            // and WindowTitleText through this instance.
            DataContext = this;
            MainChart.VisualElements.AddRange(MainViewModel.GetVisualElements());
        }

        #endregion Constructors

        #region Normal Methods

        /// <summary>
        /// Overridden because the window handle exists by this point, which lets the hook be
        /// attached.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // PresentationSource.FromVisual returns the source that owns the window. Adding
            // WndProc as a hook routes every window message through it.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            // Only device-change messages that carry a data pointer are read. Every other message
            // returns zero and leaves handled false, so WPF keeps processing it normally.
            if (msg != WM_DEVICECHANGE || lParam == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }
            // lParam is copied into the volume broadcast structure before its type is known. The
            // device-type check on the next line decides whether the rest of the structure is
            // used.
            var broadcastVolume = (UsbDeviceDetectionHelper.DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(UsbDeviceDetectionHelper.DEV_BROADCAST_VOLUME));
            if (broadcastVolume.dbcv_devicetype == DBT_DEVTYP_VOLUME)
            {
                // Only the arrival event is acted on; any other event code falls out of the
                // switch.
                switch (wParam.ToInt32())
                {
                    case DBT_DEVICEARRIVAL:
                        // The unit mask is turned into a drive name by the helper. Because of
                        // short-circuiting, the user is asked only when the drive holds at least
                        // one sample file. If nothing is plotted yet,
                        // AskUserForDataBrowsingIfNothingAlreadyLoaded returns true without
                        // showing any prompt.
                        if (SamplesFilesHelper.ContainsAtLeastOneSamplesFile(UsbDeviceDetectionHelper.ToDriveName(broadcastVolume.dbcv_unitmask)) && AskUserForDataBrowsingIfNothingAlreadyLoaded())
                        {
                            // The returned task is not awaited, so WndProc returns at once while
                            // browsing continues. Exceptions from browsing are handled by the
                            // catch inside BrowseForSamplesFiles.
                            BrowseForSamplesFiles(UsbDeviceDetectionHelper.ToDriveName(broadcastVolume.dbcv_unitmask), true);
                        }

                        break;
                }
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Returns true with no prompt when no supplier is plotted. Otherwise it asks whether to
        /// browse the detected memory card and returns true only for Yes.
        /// </summary>
        private Boolean AskUserForDataBrowsingIfNothingAlreadyLoaded()
        {
            if (MainViewModel.CurrentlyPlottedSampleSupplier == null)
            {
                return true;
            }
            return MessageBox.Show(this, "Une carte mémoire a été détectée, voulez-vous la parcourir ?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Moving DisplayDate to DateTime.MinValue and back gives the day buttons new dates. That
        /// fires calendarButton_DataContextChanged, which reapplies HighlightDay against the
        /// current DatedSamplesFiles.
        /// </summary>
        private void ForceCalendarRefresh()
        {
            DateTime tmpDisplayDate = MainCalendar.DisplayDate;
            MainCalendar.DisplayDate = DateTime.MinValue;
            MainCalendar.DisplayDate = tmpDisplayDate;
        }

        /// <summary>
        /// Flow: optionally relocate undated files, repopulate the view model, refresh the
        /// highlighting, then choose what to show. Only undated blocks: the longest block is
        /// selected. Any dated file: the latest date is selected. Nothing found: the plot is
        /// cleared and a warning is shown.
        /// </summary>
        private async Task BrowseForSamplesFiles(String path, Boolean autoRelocateNoTimeFiles)
        {
            try
            {
                _lastBrowsedFolder = path;
                var relocatedRecordsMessage = string.Empty;
                Int32 relocatedRecordsCount;
                if (autoRelocateNoTimeFiles)
                {
                    // Relocate returns how many files it moved. Zero leaves the message empty. One
                    // gives the singular sentence, and 3 gives "3 fichiers sans horodatage…". The
                    // two leading newlines let the message be appended to every info message
                    // below.
                    if ((relocatedRecordsCount = RelocateNoTimeToAutoMovedHelper.Relocate(path)) != 0)
                    {
                        relocatedRecordsMessage = $"{Environment.NewLine}{Environment.NewLine}{(relocatedRecordsCount > 1 ? $"{relocatedRecordsCount} fichiers sans horodatage ont été déplacés pour nettoyer le dossier." : "Un fichier sans horodatage a été déplacé pour nettoyer le dossier.")}";
                    }
                }
                // Awaited so that DatedSamplesFiles and NotDatedSamplesFilesBlocks are filled
                // before the counts below are read.
                await MainViewModel.PopulateSamplesFilesFromRootFolder(path);

                // Runs after population so the green borders match the files just loaded.
                ForceCalendarRefresh();
                if (MainViewModel.DatedSamplesFiles.Count > 0 || MainViewModel.NotDatedSamplesFilesBlocks.Count > 0)
                {
                    if (MainViewModel.NotDatedSamplesFilesBlocks.Count > 0 && MainViewModel.DatedSamplesFiles.Count == 0) //only not dated files
                    {
                        if (MainViewModel.NotDatedSamplesFilesBlocks.Count == 1)
                        {
                            // Here Items.Count - 1 is 0, so the only block is selected.
                            // NotDatedSamplesFilesBlocksLV_SelectionChanged then plots it, so the
                            // selection does the plotting and no direct plot call is needed.
                            NotDatedSamplesFilesBlocksLV.SelectedIndex = NotDatedSamplesFilesBlocksLV.Items.Count - 1;
                            DisplayMessage.DisplayInfo(this, $"Un seul enregistrement a été détecté.{Environment.NewLine}{Environment.NewLine}L'enregistrement (sans horodatage) a été sélectionné automatiquement.{relocatedRecordsMessage}");
                            return;
                        }

                        // OrderBy then Last gives the longest block. OrderBy is stable, so among
                        // equal durations the last one in list order wins: for durations 5, 12, 12
                        // the second 12 is chosen.
                        var longestNotDatedSample = MainViewModel.NotDatedSamplesFilesBlocks.OrderBy(x => x.Duration).Last();
                        NotDatedSamplesFilesBlocksLV.SelectedValue = longestNotDatedSample;
                        DisplayMessage.DisplayInfo(this, $"{MainViewModel.NotDatedSamplesFilesBlocks.Count} enregistrements sans horodatage ont été détectés.{Environment.NewLine}{Environment.NewLine}L'enregistrement le plus long a été sélectionné automatiquement.{relocatedRecordsMessage}");
                        return;
                    }
                    else
                    {
                        // This branch also covers folders with both dated and undated files, and
                        // dated files take priority. .Date drops the time, so a start at 14:30 on
                        // a given day becomes that day at midnight.
                        var maxDate = MainViewModel.DatedSamplesFiles.Max(x => x.StartDateTime).Date;
                        // Assigning the date that is already selected raises no selection change,
                        // so the plot is requested directly. A new date is plotted through
                        // MainCalendar_SelectedDatesChanged.
                        if (MainCalendar.SelectedDate == maxDate)
                        {
                            SelectSampleFileFromCalendar();
                        }
                        else
                        {
                            MainCalendar.SelectedDate = maxDate;
                        }
                        // SelectedDate has a value here because it equals maxDate either way; this
                        // scrolls the calendar to that month.
                        MainCalendar.DisplayDate = MainCalendar.SelectedDate.Value;

                        // DatedSamplesFiles is non-empty in this branch, so a total of 1 means one
                        // dated file and no undated blocks.
                        if (MainViewModel.DatedSamplesFiles.Count + MainViewModel.NotDatedSamplesFilesBlocks.Count == 1)
                        {
                            DisplayMessage.DisplayInfo(this, $"Un seul enregistrement a été trouvé.{Environment.NewLine}{Environment.NewLine}Il date du {maxDate.ToLongDateString()} et a été sélectionné automatiquement.{relocatedRecordsMessage}");
                            return;
                        }

                        DisplayMessage.DisplayInfo(this, $"{MainViewModel.DatedSamplesFiles.Count + MainViewModel.NotDatedSamplesFilesBlocks.Count} enregistrements ont été trouvés.{Environment.NewLine}{Environment.NewLine}L'enregistrement avec horodatage le plus récent ({maxDate.ToLongDateString()}) a été sélectionné automatiquement.{relocatedRecordsMessage}");

                        return;
                    }
                }
                // Reached only when both lists are empty. The calendar selection is cleared and
                // the previous plot is removed.
                MainCalendar.SelectedDate = null;
                MainViewModel.ClearPlotData();
                DisplayMessage.DisplayWarning(this, "Aucun enregistrement n'a pu être trouvé dans le dossier sélectionné.");
            }
            catch (Exception e)
            {
                // Failures in relocation, population or selection all land here. The plot is
                // cleared and the highlighting is recomputed from whatever state the view model
                // was left in.
                MainViewModel.ClearPlotData();
                ForceCalendarRefresh();
                DisplayMessage.DisplayError(this, $"Une erreur est survenue lors de l'énumération des enregistrements.{Environment.NewLine}{e.Message}");
            }
        }

        #endregion Normal Methods

        #region Commands

        private RelayCommand _selectFolderCommand;
        /// <summary>
        /// Each command is created on first access and cached in its backing field, so every
        /// binding gets the same instance. The CanExecute lambdas ignore the parameter.
        /// </summary>
        public System.Windows.Input.ICommand SelectFolderCommand => _selectFolderCommand ?? (_selectFolderCommand = new RelayCommand(param => ExecuteSelectFolderCommand(param), param => CanExecuteSelectFolderCommand()));
        private RelayCommand _selectFolderWorkOnCopyCommand;
        public System.Windows.Input.ICommand SelectFolderWorkOnCopyCommand => _selectFolderWorkOnCopyCommand ?? (_selectFolderWorkOnCopyCommand = new RelayCommand(param => ExecuteSelectFolderWorkOnCopyCommand(param), param => CanExecuteSelectFolderWorkOnCopyCommand()));
        private RelayCommand _detectMemoryCardCommand;
        public System.Windows.Input.ICommand DetectMemoryCardCommand => _detectMemoryCardCommand ?? (_detectMemoryCardCommand = new RelayCommand(param => ExecuteDetectMemoryCardCommand(param), param => CanExecuteDetectMemoryCardCommand()));
        private RelayCommand _openFileCommand;
        public System.Windows.Input.ICommand OpenFileCommand => _openFileCommand ?? (_openFileCommand = new RelayCommand(param => ExecuteOpenFileCommand(param), param => CanExecuteOpenFileCommand()));
        private RelayCommand _exportImageCommand;
        public System.Windows.Input.ICommand ExportImageCommand => _exportImageCommand ?? (_exportImageCommand = new RelayCommand(param => ExecuteExportImageCommand(param), param => CanExecuteExportImageCommand()));
        private RelayCommand _copyImageCommand;
        public System.Windows.Input.ICommand CopyImageCommand => _copyImageCommand ?? (_copyImageCommand = new RelayCommand(param => ExecuteCopyImageCommand(param), param => CanExecuteCopyImageCommand()));
        private RelayCommand _printCommand;
        public System.Windows.Input.ICommand PrintCommand => _printCommand ?? (_printCommand = new RelayCommand(param => ExecutePrintCommand(param), param => CanExecutePrintCommand()));
        private RelayCommand _horodateCommand;
        public System.Windows.Input.ICommand HorodateCommand => _horodateCommand ?? (_horodateCommand = new RelayCommand(param => ExecuteHorodateCommand(param), param => CanExecuteHorodateCommand()));
        private RelayCommand _loadDemoSampleCommand;
        public System.Windows.Input.ICommand LoadDemoSampleCommand => _loadDemoSampleCommand ?? (_loadDemoSampleCommand = new RelayCommand(param => ExecuteLoadDemoSampleCommand(param), param => CanExecuteLoadDemoSampleCommand()));

        private Boolean CanExecuteSelectFolderCommand()
        {
            return true;
        }
        private Boolean CanExecuteSelectFolderWorkOnCopyCommand()
        {
            return true;
        }

        /// <summary>
        /// Same folder prompt as ExecuteSelectFolderCommand, but the chosen folder is first copied
        /// by GetCopyFromTempFolder. Relocation, browsing and _lastBrowsedFolder then refer to the
        /// copy's path, not to the chosen folder.
        /// </summary>
        private void ExecuteSelectFolderWorkOnCopyCommand(Object param)
        {
            try
            {
                var folderSelector = new VistaFolderBrowserDialog
                {
                    Description = @"Sélection du dossier racine (contenant des dossiers d'années ou un dossier 'NOTIME')",
                    UseDescriptionForTitle = true
                };
                // ShowDialog returns a nullable bool; Cancel or closing the dialog gives something
                // other than true and nothing happens.
                if (folderSelector.ShowDialog() != true)
                {
                    return;
                }
                var copiedFolder = DirectoryHelper.GetCopyFromTempFolder(folderSelector.SelectedPath);
                // Not awaited; this try block covers only the dialog and the copy, while browsing
                // errors are reported by BrowseForSamplesFiles itself.
                BrowseForSamplesFiles(copiedFolder, true);
            }
            catch (Exception e)
            {
                DisplayMessage.DisplayError(this, e.Message);
            }
        }
        private void ExecuteSelectFolderCommand(Object param)
        {
            try
            {
                var folderSelector = new VistaFolderBrowserDialog
                {
                    Description = @"Sélection du dossier racine (contenant des dossiers d'années ou un dossier 'NOTIME')",
                    UseDescriptionForTitle = true
                };
                if (folderSelector.ShowDialog() != true)
                {
                    return;
                }
                // Browses the chosen folder in place, with relocation of undated files turned on.
                BrowseForSamplesFiles(folderSelector.SelectedPath, true);
            }
            catch (Exception e)
            {
                DisplayMessage.DisplayError(this, e.Message);
            }
        }

        private void ExecuteOpenFileCommand(Object param)
        {
            try
            {
                var dlg = new Microsoft.Win32.OpenFileDialog
                {
                    DefaultExt = MainViewModel.FILE_EXTENSION,
                    Filter = MainViewModel.FILE_DIALOG_FILTER
                };

                // Show open file dialog box
                var result = dlg.ShowDialog();
                if (result == true)
                {
                    // Both selections are cleared before plotting. The calendar handler returns
                    // early on a null date and the list handler ignores a null item, so clearing
                    // them plots nothing before the chosen file.
                    MainCalendar.SelectedDate = null;
                    NotDatedSamplesFilesBlocksLV.SelectedItem = null;
                    MainViewModel.PlotFromFile(dlg.FileName);
                    // Reapplies the day highlighting after the load, since a single file is not
                    // tied to a calendar selection.
                    ForceCalendarRefresh();
                }
            }
            catch (Exception e)
            {
                DisplayMessage.DisplayError(this, e.Message);
            }
        }
        private Boolean CanExecuteOpenFileCommand()
        {
            return true;
        }
        private Boolean CanExecuteDetectMemoryCardCommand()
        {
            return true;
        }
        private void ExecuteDetectMemoryCardCommand(Object param)
        {
            try
            {
                // Takes the first removable drive that the helper reports as containing sample
                // files. Its Name is passed as the root path to browse.
                var removableDrive = RemovableDriveHelper.EnumerateRemovableDriveContainingSamplesFiles().FirstOrDefault();
                if (removableDrive == null)
                {
                    DisplayMessage.DisplayWarning(this, "Aucune carte n'a été détectée.");
                    return;
                }
                BrowseForSamplesFiles(removableDrive.Name, true);
            }
            catch (Exception e)
            {
                DisplayMessage.DisplayError(this, $"Une erreur est survenue lors de la détection de la carte mémoire.{Environment.NewLine}{e.Message}");
            }
        }

        /// <summary>
        /// Copy, export and print stay disabled until a supplier is plotted.
        /// </summary>
        private Boolean CanExecuteCopyImageCommand()
        {
            return MainViewModel.CurrentlyPlottedSampleSupplier != null;
        }
        private void ExecuteCopyImageCommand(Object param)
        {
            // Copies presentationGrid, while export and print use only MainChart.
            GraphicExport.CopyToClipBoard(presentationGrid);
        }
        private Boolean CanExecuteExportImageCommand()
        {
            return MainViewModel.CurrentlyPlottedSampleSupplier != null;
        }
        /// <summary>
        /// Saves the chart as a PNG at the chosen path. If the dialog is cancelled, nothing is
        /// written.
        /// </summary>
        private void ExecuteExportImageCommand(Object param)
        {
            // Create SaveFileDialog 
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "PNG Image files|*.png",
                DefaultExt = ".png",
                FileName = "Image"
            };

            // Show save file dialog box
            var result = dlg.ShowDialog();
            if (result == true)
            {
                GraphicExport.SaveToPng(MainChart, dlg.FileName);
            }
        }

        private Boolean CanExecutePrintCommand()
        {
            return MainViewModel.CurrentlyPlottedSampleSupplier != null;
        }
        private void ExecutePrintCommand(Object param)
        {
            Print();
        }
        private Boolean CanExecuteHorodateCommand()
        {
            return true;
        }
        /// <summary>
        /// Only NotDatedSamplesFilesBlockSupplier parameters are acted on; any other parameter, or
        /// null, returns quietly.
        /// </summary>
        private void ExecuteHorodateCommand(Object param)
        {
            if (!(param is NotDatedSamplesFilesBlockSupplier sampleFile))
            {
                return;
            }

            var horodaterWindow = new TimeStamperWindow(new TimeStamperViewModel(sampleFile)) { Owner = this };
            // On a confirmed timestamp, the last folder is browsed again with relocation off, so
            // the lists are rebuilt without moving files a second time.
            if (horodaterWindow.ShowDialog() == true)
            {
                BrowseForSamplesFiles(_lastBrowsedFolder, false);
            }
        }
        private Boolean CanExecuteLoadDemoSampleCommand()
        {
            return true;
        }
        /// <summary>
        /// async void because the command delegate returns nothing. The demo folder named by the
        /// parameter is copied to a temporary location and the copy is browsed.
        /// </summary>
        private async void ExecuteLoadDemoSampleCommand(Object param)
        {
            var copiedFolder = DirectoryHelper.GetCopyFromTempFolder((param as DemoSampleDefinition)?.FolderName);
            await BrowseForSamplesFiles(copiedFolder, true);
        }
        #endregion Commands

        #region Overloads
        /// <summary>
        /// The print job is named after the plotted supplier's Title. PrintCommand's CanExecute
        /// requires that supplier to be non-null.
        /// </summary>
        private void Print()
        {
            var pd = new PrintDialog();
            if (pd.ShowDialog() == true)
            {
                pd.PrintVisual(GraphicExport.DrawVisual(MainChart, 96, 96), MainViewModel.CurrentlyPlottedSampleSupplier.Title);
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Highlights the day when the button loads. It also subscribes to DataContextChanged so
        /// the button is highlighted again each time it is reused for another date.
        /// </summary>
        private void calendarButton_Loaded(object sender, EventArgs e)
        {
            var btn = (CalendarDayButton)sender;
            var date = (DateTime)btn.DataContext;
            HighlightDay(btn, date);

            btn.DataContextChanged += calendarButton_DataContextChanged;
        }

        void calendarButton_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var btn = (CalendarDayButton)sender;

            // A day button can lose its date; a null context is skipped because the cast to
            // DateTime would throw.
            if (btn.DataContext == null)
            {
                return;
            }

            var date = (DateTime)btn.DataContext;
            HighlightDay(btn, date);
        }

        /// <summary>
        /// Day buttons are reused across months, so the else branch must reset the border. The
        /// null-conditional chain with == true treats a missing view model or list as having no
        /// files.
        /// </summary>
        void HighlightDay(CalendarDayButton button, DateTime date)
        {
            if (MainViewModel?.DatedSamplesFiles?.Any(x => x.StartDateTime.Date == date.Date) == true)
            {
                button.BorderBrush = System.Windows.Media.Brushes.LimeGreen;
                button.BorderThickness = new Thickness(1.7);
            }
            else
            {
                button.BorderBrush = null;
                button.BorderThickness = new Thickness(0);
            }
        }

        /// <summary>
        /// Clears the undated-list selection so only the dated recording appears selected.
        /// SelectedDate must have a value, because .Value throws when it is null.
        /// </summary>
        private void SelectSampleFileFromCalendar()
        {
            NotDatedSamplesFilesBlocksLV.SelectedItem = null;
            // The view model plots whatever is recorded on that date; the time part of the
            // selected date is dropped first.
            this.MainViewModel?.PlotFromDate(MainCalendar.SelectedDate.Value.Date);
        }

        private void MainCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var calendarDate = (sender as Calendar)?.SelectedDate;
                // A cleared selection, such as the assignments to null elsewhere in this window,
                // plots nothing.
                if (!calendarDate.HasValue)
                {
                    return;
                }
                SelectSampleFileFromCalendar();
                // Releases any mouse capture, so the next click elsewhere in the window is not
                // taken by the calendar.
                System.Windows.Input.Mouse.Capture(null);
            }
            catch (Exception ex)
            {
                DisplayMessage.DisplayError(this, ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// ContentRendered fires after the first render, so prompts shown during startup already
        /// have a visible owner window.
        /// </summary>
        private void Window_ContentRendered(Object sender, EventArgs e)
        {
            OnApplicationLoaded();
        }

        private void OnApplicationLoaded()
        {
            // The handler is subscribed before Start so the result of the update check reaches
            // AutoUpdaterOnCheckForUpdateEvent. Automatic browsing of a memory card follows.
            AutoUpdater.RunUpdateAsAdmin = false;
            AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
            AutoUpdater.Start("https://updates.example/AutoUpdater.xml");

            //Parcours auto des fichiers
            try
            {
                var removableDrive = RemovableDriveHelper.EnumerateRemovableDriveContainingSamplesFiles().FirstOrDefault();
                if (removableDrive == null)
                {
                    return;
                }
                // The prompt appears only if something is already plotted; otherwise the card is
                // browsed without asking.
                if (!AskUserForDataBrowsingIfNothingAlreadyLoaded())
                {
                    return;
                }
                BrowseForSamplesFiles(removableDrive.Name, true);
            }
            catch (Exception e)
            {
                DisplayMessage.DisplayError(this, $"Une erreur est survenue lors de la détection de la carte mémoire au démarrage.{Environment.NewLine}{e.Message}");
            }
        }

        private void NotDatedSamplesFilesBlocksLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedItem is null when the selection is cleared, and nothing is plotted then.
                // Clearing the calendar date triggers no plot, because the calendar handler
                // returns on a null date.
                var notDatedSamplesFilesBlockSupplier = (NotDatedSamplesFilesBlockSupplier)(sender as ListBox)?.SelectedItem;
                if (notDatedSamplesFilesBlockSupplier != null)
                {
                    MainCalendar.SelectedDate = null;
                    MainViewModel.PlotSamples(notDatedSamplesFilesBlockSupplier);
                }
            }
            catch (Exception ex)
            {
                DisplayMessage.DisplayError(this, ex.Message);
            }
        }

        /// <summary>
        /// Null arguments or no available update end the check quietly. A mandatory update offers
        /// only OK, while an optional one asks Yes or No.
        /// </summary>
        private void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {
            if (args == null || !args.IsUpdateAvailable)
            {
                return;
            }
            MessageBoxResult dialogResult;
            if (args.Mandatory)
            {
                dialogResult = MessageBox.Show(this, $"Une nouvelle version du logiciel ({args.CurrentVersion}) est disponible.{Environment.NewLine}Cette mise à jour est nécessaire au bon fonctionnement du logiciel et ne prendra que quelques secondes !", "Mise à jour disponible", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                dialogResult = MessageBox.Show(this, $"Une nouvelle version du logiciel ({args.CurrentVersion}) est disponible.{Environment.NewLine}Voulez-vous l'installer (l'opération ne prend qu'une poignée de secondes) ?", "Mise à jour disponible", MessageBoxButton.YesNo, MessageBoxImage.Information);
            }
            // The download goes ahead only on OK or Yes; No or closing the box cancels it.
            if (!dialogResult.Equals(MessageBoxResult.OK) && !dialogResult.Equals(MessageBoxResult.Yes))
            {
                return;
            }
            try
            {
                // When DownloadUpdate returns true, the application shuts down; download errors
                // are reported without shutting down.
                if (AutoUpdater.DownloadUpdate())
                {
                    Application.Current.Shutdown();
                }
            }
            catch (Exception e)
            {
                DisplayMessage.DisplayError(this, $"Une erreur est survenue lors de l'installation de la mise à jour.{Environment.NewLine}{e.Message}");
            }
        }

        /// <summary>
        /// The title shows the version of the resource assembly, read each time the binding asks
        /// for the value.
        /// </summary>
        public string WindowTitleText => $"DranoTra {Application.ResourceAssembly.GetName().Version}";
    }
}
