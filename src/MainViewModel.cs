/*
 * Lists the sample files found under a chosen root folder and plots one file's CO2, temperature
 * and humidity readings as three line series over time. The constructor builds the date-to-hours
 * mapper, the three Y axes and one visibility entry per axis. Axis titles act as the keys that tie
 * each series to its axis and to its visibility switch. PlotSamples loads the supplier's samples
 * if needed, thins them, widens axis limits for out-of-range readings, refills the existing
 * SeriesCollection and reapplies the saved visibility. Changes reach the view through
 * PropertyChanged.
 */
using DranoTra.Core;
using DranoTra.Core.FilesHelpers;
using DranoTra.Core.SamplesSupplier;
using DranoTra.Core.Stats;
using DranoTra.Utils;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Wpf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DranoTra
{
    public class MainViewModel : INotifyPropertyChanged
    {
        #region const

        /// <summary>
        /// The file extension handled by the application.
        /// </summary>
        public const string FILE_EXTENSION = "CSV";

        /// <summary>
        /// The file dialog filter used by the file dialog.
        /// </summary>
        public const string FILE_DIALOG_FILTER = "Mivito Aeris data files|*." + FILE_EXTENSION;

        /// <summary>
        /// These titles label the axes and are also the keys used to match series, axes and
        /// visibility entries, so they must stay distinct: First returns only the earliest match.
        /// </summary>
        public const string MEASURE_TITLE_CO2 = "CO2 [ppm]";
        public const string MEASURE_TITLE_TEMPERATURE = "Température [°C]";
        public const string MEASURE_TITLE_HUMIDITY = "Humidité relative [%]";
        #endregion

        #region variables

        private List<SampleDefinition> _samples;

        /// <summary>
        /// Holds the axes in the order CO2, humidity, temperature; series and visual elements refer
        /// to axes by their index in this collection.
        /// </summary>
        private AxesCollection _YAxisCollection;

        private SeriesCollection _seriesCollection;

        private Func<double, string> _formatter;

        private Axis axisDummyX;
        /// <summary>
        /// These are kept as fields so PlotSamples can change their limits and GetVisualElements
        /// can find the CO2 axis index.
        /// </summary>
        private Axis axisCO2;
        private Axis axisTemperature;
        private Axis axisRelativeHumidity;

        /// <summary>
        /// Each colour paints both a series stroke and the labels of its axis.
        /// </summary>
        private Color CO2_COLOR = Colors.Black;
        private Color TEMPERATURE_COLOR = Color.FromArgb(0xFF, 0xfe, 0xc0, 0x7); //#fec107 (amber)
        private Color RELATIVE_HUMIDITY_COLOR = Colors.DodgerBlue;

        private List<DatedSamplesFileSupplier> _datedSamplesFiles;

        private List<NotDatedSamplesFilesBlockSupplier> _notDatedSamplesFilesBlocks;

        /// <summary>
        /// There is one entry per Y axis, and the entries outlive each plot, so a hidden series
        /// stays hidden when another file is plotted.
        /// </summary>
        private List<SerieVisibility> seriesVisibility;
        /// <summary>
        /// The attribute applies to the event's delegate field, which keeps subscribers out of any
        /// serialization of this object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _showrecordsBrowser;

        private ISamplesSupplier _currentPlottedSampleSupplier;

        private StatsViewModel _statsViewModel;
        #endregion

        #region properties

        public List<SampleDefinition> Samples
        {
            get { return _samples; }
            private set
            {
                _samples = value;
            }
        }

        /// <summary>
        /// This is set only by the constructor and raises no PropertyChanged; later range changes
        /// are made on the same Axis objects rather than by replacing the collection.
        /// </summary>
        public AxesCollection YAxisCollection
        {
            get { return _YAxisCollection; }
            private set
            {
                _YAxisCollection = value;
            }
        }

        /// <summary>
        /// Raises no PropertyChanged; PlotSamples and ClearPlotData change the contents of this one
        /// instance.
        /// </summary>
        public SeriesCollection SeriesCollection
        {
            get { return _seriesCollection; }
            set
            {
                _seriesCollection = value;
            }
        }

        public List<SerieVisibility> SeriesVisibility
        {
            get { return seriesVisibility; }
            private set
            {
                if (value != seriesVisibility)
                {
                    seriesVisibility = value;
                    NotifyPropertyChanged();
                }
            }
        }


        public Func<double, string> Formatter
        {
            get { return _formatter; }
            set
            {
                if (value != _formatter)
                {
                    _formatter = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public List<DatedSamplesFileSupplier> DatedSamplesFiles
        {
            get { return _datedSamplesFiles; }
            private set
            {
                _datedSamplesFiles = value;
                NotifyPropertyChanged();
            }
        }

        public List<NotDatedSamplesFilesBlockSupplier> NotDatedSamplesFilesBlocks
        {
            get { return _notDatedSamplesFilesBlocks; }
            private set
            {
                _notDatedSamplesFilesBlocks = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowrecordsBrowser
        {
            get { return _showrecordsBrowser; }
            private set
            {
                _showrecordsBrowser = value;
                NotifyPropertyChanged();
            }
        }

        public ISamplesSupplier CurrentlyPlottedSampleSupplier
        {
            get => _currentPlottedSampleSupplier;
            private set
            {
                _currentPlottedSampleSupplier = value;
                NotifyPropertyChanged();
            }
        }

        public StatsViewModel StatsViewModel
        {
            get { return _statsViewModel; }
            private set
            {
                _statsViewModel = value;
                NotifyPropertyChanged();
            }
        }
        #endregion

        public MainViewModel()
        {
            #region DateTimeAxis sample from https://lvcharts.net/App/examples/v1/wpf/Areas

            // X is the time in hours counted from DateTime's zero tick, so a sample at 02:30 on
            // the first day of year 1 maps to 2.5. Formatter reverses this same scaling.
            var dayConfig = Mappers.Xy<DateModel>()
                .X(dayModel => (double)dayModel.DateTime.Ticks / TimeSpan.FromHours(1).Ticks)
                .Y(dayModel => dayModel.Value);

            // Series added later take their mapping from this collection, so PlotSamples fills
            // this instance instead of assigning the one it builds.
            SeriesCollection = new SeriesCollection(dayConfig);
            #endregion

            YAxisCollection = CreateYAxisCollection();

            // This must follow the axes: one visibility entry is made per axis, titled like it.
            SeriesVisibility = PopulateSeriesVisibilityList(YAxisCollection);
        }

        #region public methods

        /// <summary>
        /// Populate the app by reading subfolders and files in folderPath.
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public async Task PopulateSamplesFilesFromRootFolder(string folderPath)
        {
            // The method has no await, so it runs synchronously. If reading the dated files fails,
            // both lists are cleared and the error is rethrown, leaving ShowrecordsBrowser
            // unchanged.
            try
            {
                this.DatedSamplesFiles = DatedFilesHelper.GetDatedSamplesFilesFromRootFolder(folderPath);
            }
            catch (Exception ex)
            {
                ClearSamplesFiles();
                throw ex;
            }
            // If only the undated scan fails, the dated list is kept and the undated list becomes
            // empty before the error is rethrown.
            try
            {
                this.NotDatedSamplesFilesBlocks = NotDatedFilesHelper.EnumerateNotDatedSamplesFilesBlockFromRootFolderAndSubFolders(folderPath);
            }
            catch (Exception ex)
            {
                ClearNotDatedSamplesFilesBlocks();
                throw ex;
            }
            // Reached only when both scans succeed.
            this.ShowrecordsBrowser = true;
        }

        public void PlotFromFile(string filePath)
        {
            // A file opened on its own hides the browser and drops both folder listings. It then
            // goes through the common plotting path as an undated supplier.
            ShowrecordsBrowser = false;

            ClearSamplesFiles();

            PlotSamples(new NotDatedSamplesFileSupplier(filePath));
        }

        public void PlotFromDate(DateTime date)
        {
            ISamplesSupplier dayFileSupplier;
            try
            {
                // Only the calendar date is compared, so a request for 14:00 still picks a file
                // starting at 08:00 that day. With no listing or no match, the supplier is null
                // and the current plot stays as it is.
                dayFileSupplier = DatedSamplesFiles?.FirstOrDefault(x => x.StartDateTime.Date == date.Date);
            }
            catch (Exception ex)
            {
                ClearPlotData();
                throw new Exception("Erreur PlotFromDate." + Environment.NewLine + ex.Message, ex);
            }
            if (dayFileSupplier != null)
            {
                PlotSamples(dayFileSupplier);
            }
        }

        public void ClearPlotData()
        {
            // This empties the existing collection instead of replacing it, so the chart stays
            // bound to the same SeriesCollection.
            CurrentlyPlottedSampleSupplier = null;
            SeriesCollection?.Clear();
        }

        public void ClearSamplesFiles()
        {
            // Both listings become null, unlike ClearNotDatedSamplesFilesBlocks, which leaves an
            // empty list.
            DatedSamplesFiles = null;
            NotDatedSamplesFilesBlocks = null;
        }

        public void ClearNotDatedSamplesFilesBlocks()
        {
            // A new empty list, so the bound browser is told and drops the old blocks.
            NotDatedSamplesFilesBlocks = new List<NotDatedSamplesFilesBlockSupplier>();
        }

        public void PlotSamples(ISamplesSupplier samplesSupplier)
        {
            try
            {
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                // A supplier that already holds a result is not read again, so plotting the same
                // day twice reuses its samples.
                if (samplesSupplier.SampleSupplierResult == null)
                {
                    samplesSupplier.PopulateSamples();
                }
                var samples = samplesSupplier.SampleSupplierResult.Samples;
                var total = samples.Count();
                DisplayStopWatchTime(stopWatch, "File read", true);

                // Statistics are computed on every sample, before thinning.
                StatsViewModel = new StatsViewModel(samples);

                #region fitting to datetime axis sample from https://lvcharts.net/App/examples/v1/wpf/Areas

                // The thinning factor comes from integer division: 500 or 1439 samples give 1,
                // 2000 give 2 and 7200 give 10. That value is passed to GetNth.
                int nSkip = 1;
                if (total >= 720)
                {
                    nSkip = total / 720; //For normal computer perform well with around 1500 data points (HD aimable window maximized).
                }

                var filteredSamples = samples.GetNth(nSkip).ToList();

                // These are deferred queries over filteredSamples. Each Count, Min, Max and
                // AsChartValues call below runs the projection again and creates new DateModel
                // objects.
                var mapped_co2 = filteredSamples.Select(r => new DateModel { DateTime = r.DateTime, Value = r.CO2 });
                var mapped_t = filteredSamples.Select(r => new DateModel { DateTime = r.DateTime, Value = r.Temperature });
                var mapped_rh = filteredSamples.Select(r => new DateModel { DateTime = r.DateTime, Value = r.Humidity });

                // An out-of-range reading resets the limit to a fixed value rather than fitting it
                // to the data. With the default 200–2000 range, a CO2 reading of 150 sets the
                // minimum to 0 and one of 2500 sets the maximum to 3000.
                if (mapped_co2.Count() > 0)
                {
                    if (mapped_co2.Min(x => x.Value) < axisCO2.MinValue)
                    {
                        axisCO2.MinValue = 0;
                    }
                }
                if (mapped_co2.Count() > 0)
                {
                    if (mapped_co2.Max(x => x.Value) > axisCO2.MaxValue)
                    {
                        axisCO2.MaxValue = 3000;
                    }
                }
                // Temperature follows the same rule, using 0 and 40 against its default 10–30
                // range. Changed limits stay on the shared axis objects for later plots, since
                // only the constructor sets the defaults.
                if (mapped_t.Count() > 0)
                {
                    if (mapped_t.Max(x => x.Value) > axisTemperature.MaxValue)
                    {
                        axisTemperature.MaxValue = 40;
                    }
                }
                if (mapped_t.Count() > 0)
                {
                    if (mapped_t.Min(x => x.Value) < axisTemperature.MinValue)
                    {
                        axisTemperature.MinValue = 0;
                    }
                }

                var newSeriesCollection = new SeriesCollection()
                {
                    new LineSeries
                    {
                        // Each series takes its title from its axis, and the matching steps below
                        // rely on that.
                        Title = axisCO2.Title,
                        Values = mapped_co2.AsChartValues(),
                        Stroke = new SolidColorBrush(CO2_COLOR),
                        Fill = new SolidColorBrush(Colors.Transparent),
                        LineSmoothness = .5,
                        PointGeometry = null,
                    },
                    new LineSeries
                    {
                        Title = axisTemperature.Title,
                        Values = mapped_t.AsChartValues(),
                        Stroke = new SolidColorBrush(TEMPERATURE_COLOR),
                        Fill = new SolidColorBrush(Colors.Transparent),
                        LineSmoothness = .5,
                        PointGeometry = null,
                    },
                    new LineSeries
                    {
                        Title = axisRelativeHumidity.Title,
                        Values = mapped_rh.AsChartValues(),
                        Stroke = new SolidColorBrush(RELATIVE_HUMIDITY_COLOR),
                        Fill = new SolidColorBrush(Colors.Transparent),
                        LineSmoothness = .5,
                        PointGeometry = null,
                    }
                };
                #endregion

                #region we need to map each series to it's yAxis

                foreach (var item in newSeriesCollection)
                {
                    // With axes ordered CO2, humidity, temperature, CO2 scales at index 0,
                    // humidity at 1 and temperature at 2. A title with no matching axis makes
                    // First throw, and the catch then clears the chart.
                    item.ScalesYAt = YAxisCollection.IndexOf(YAxisCollection.First(x => x.Title == item.Title));
                }
                #endregion

                DisplayStopWatchTime(stopWatch, "Series created", true);
                SeriesCollection.Clear();
                SeriesCollection.AddRange(newSeriesCollection);

                //3 lignes suivantes pour maintenir la visibilité d'une série d'un fichier à un autre.
                foreach (var serieVisibility in SeriesVisibility)
                {
                    // Reapplies the user's choice by title to the fresh series, which start
                    // visible; a series is changed only when its state differs.
                    if (((LineSeries)SeriesCollection.First(x => x.Title == serieVisibility.Title)).Visibility != serieVisibility.Visibility)
                    {
                        ((LineSeries)SeriesCollection.First(x => x.Title == serieVisibility.Title)).Visibility = serieVisibility.Visibility;

                    }
                }
                // This call does not restart the stopwatch, so timing ends here.
                DisplayStopWatchTime(stopWatch, "Series added to chart");


                #region from https://lvcharts.net/App/examples/v1/wpf/Areas

                // Reverses the X mapping: 2.5 becomes 2.5 hours of ticks, shown with the short
                // time pattern as 02:30 in a 24-hour culture. Math.Max keeps negative axis values
                // away from the DateTime constructor, which rejects negative ticks.
                Formatter = value => new DateTime((long)(Math.Max(0, value) * TimeSpan.FromHours(1).Ticks)).ToString("t");
                // This is set last, so a supplier is recorded as plotted only after its series are
                // in place.
                CurrentlyPlottedSampleSupplier = samplesSupplier;

                #endregion
            }
            catch (Exception ex)
            {
                //Clear data potentialy corrupted.
                ClearPlotData();
                // The message includes the original text, and the original exception is kept as
                // the inner exception.
                throw new Exception("Erreur lors de la lecture du fichier, les données ne peuvent pas être affichées." + Environment.NewLine + Environment.NewLine + ex.Message, ex);
            }
        }
        #endregion

        #region private methods

        private AxesCollection CreateYAxisCollection()
        {
            var yAxisCollection = new AxesCollection();

            // The default CO2 range is 200–2000 ppm; PlotSamples may widen it to 0 or 3000.
            axisCO2 = new Axis
            {
                Title = MEASURE_TITLE_CO2,
                Foreground = new SolidColorBrush(CO2_COLOR),
                MinValue = 200,
                MaxValue = 2000,
                Position = AxisPosition.LeftBottom,
            };
            // Adds two red guide lines at 800 and 1200 ppm, the values GetVisualElements labels as
            // pre-alarm and alarm.
            axisCO2.Sections.Add(new AxisSection
            {
                Value = 800,
                StrokeThickness = 1,
                Stroke = new SolidColorBrush { Color = Colors.Red, Opacity = 0.4 }
            });
            axisCO2.Sections.Add(new AxisSection
            {
                Value = 1200,
                StrokeThickness = 1,
                Stroke = new SolidColorBrush { Color = Colors.Red, Opacity = 0.4 }
            });

            // Both right-hand axes turn off their separators, so among the Y axes only CO2 draws
            // grid lines.
            axisTemperature = new Axis
            {
                Title = MEASURE_TITLE_TEMPERATURE, 
                Foreground = new SolidColorBrush(TEMPERATURE_COLOR),
                MinValue = 10,
                MaxValue = 30,
                Position = AxisPosition.RightTop,
                Separator = new Separator { IsEnabled = false },
            };
            axisRelativeHumidity = new Axis
            {
                Title = MEASURE_TITLE_HUMIDITY, 
                Foreground = new SolidColorBrush(RELATIVE_HUMIDITY_COLOR),
                MinValue = 10,
                MaxValue = 90,
                Position = AxisPosition.RightTop,
                Separator = new Separator { IsEnabled = false },
            };
            // This order fixes the indices used by ScalesYAt and VisualElement.AxisY: CO2 is 0,
            // humidity 1 and temperature 2.
            yAxisCollection.AddRange(new AxesCollection{
                axisCO2,
                axisRelativeHumidity,
                axisTemperature,
            });

            foreach (var axis in yAxisCollection)
            {
                axis.FontSize = 18;
            }
            return yAxisCollection;
        }

        /// <summary>
        /// This reads the axis collection, so it needs the constructor to have run; each call
        /// builds new labels.
        /// </summary>
        public List<VisualElement> GetVisualElements()
        {
            return new List<VisualElement>
            {
                new VisualElement
                {
                    // AxisY is looked up rather than hard-coded, so reordering the axes keeps the
                    // labels on the CO2 scale. Y matches the section values set on that axis.
                    X = -0.995,
                    Y = 800,
                    AxisY = _YAxisCollection.IndexOf(axisCO2),
                    AxisX = 1,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    UIElement = new System.Windows.Controls.TextBlock{Text="Pré-alarme",
                                                                      FontSize=12,
                                                                      Foreground=new SolidColorBrush(Colors.Red)}
                },
                new VisualElement
                {
                    X = -0.995,
                    Y = 1200,
                    AxisY = _YAxisCollection.IndexOf(axisCO2),
                    AxisX = 1,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    UIElement = new System.Windows.Controls.TextBlock{Text="Alarme",
                                                                      FontSize=12,
                                                                      Foreground=new SolidColorBrush(Colors.Red)}
                }
            };
        }

        /// <summary>
        /// Stops the watch and logs the elapsed milliseconds to the console. If asked, it restarts
        /// from zero so the next log covers only the next step.
        /// </summary>
        private void DisplayStopWatchTime(Stopwatch sw, string msg, bool restartStopWatch = false)
        {
            sw.Stop();
            Console.WriteLine(string.Format("{0} in {1} ms.", msg, sw.ElapsedMilliseconds));
            if (restartStopWatch)
            {
                sw.Restart();
            }
        }

        private List<SerieVisibility> PopulateSeriesVisibilityList(AxesCollection yAxisCollection)
        {
            var result = new List<SerieVisibility>();
            foreach (var axis in yAxisCollection)
            {
                // Each entry takes its axis title and starts visible. Subscribing here means that
                // toggling an entry updates the chart.
                var serieVisibility = new SerieVisibility(axis.Title, Visibility.Visible);
                serieVisibility.VisibilityChanged += SerieVisibility_VisibilityChanged;
                result.Add(serieVisibility);
            }
            return result;
        }

        private void SerieVisibility_VisibilityChanged(object sender, EventArgs e)
        {
            var serieVisibility = sender as SerieVisibility;
            // Matches by title. Before any plot, or after ClearPlotData, there is no series and
            // nothing changes, but the next PlotSamples still applies the entry's state.
            var lineSerie = SeriesCollection?.FirstOrDefault(x => x.Title == serieVisibility.Title);
            if (lineSerie != null)
            {
                ((LineSeries)lineSerie).Visibility = serieVisibility.Visibility;
            }
        }
        #endregion
    }
}
