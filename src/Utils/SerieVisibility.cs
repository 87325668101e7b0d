/*
 * Holds whether one chart series is shown and tells listeners when that changes. Setting the same
 * visibility again raises nothing.
 */
using System;
using System.Windows;

namespace DranoTra.Utils
{
    /// <summary>
    /// Whether the chart shows the series of this title; a change raises VisibilityChanged.
    /// </summary>
    public class SerieVisibility
    {
        private Visibility _visibility;

        public event EventHandler VisibilityChanged;

        public string Title { get; private set; }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                if (value != _visibility)
                {
                    _visibility = value;
                    VisibilityChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public SerieVisibility(string title, Visibility visibility)
        {
            Title = title;
            // The field is set, not the property, so the starting value raises no
            // VisibilityChanged.
            _visibility = visibility;
        }
    }
}
