using System;

namespace DranoTra.Utils
{
    /// <summary>
    /// One point of the chart: the sample's time and one of its measures.
    /// </summary>
    public class DateModel
    {
        public DateTime DateTime { get; set; }
        public double Value { get; set; }
    }
}
