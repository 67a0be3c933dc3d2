using System;
using System.Linq;
using System.Windows.Data;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace WindRemoter
{
    /// <summary>
    /// WS based wind level is defind by US weather station.
    /// </summary>
    public class WindSpeedToWindLevelConverter: IValueConverter
    {
        /// <summary>
        /// Nineteen levels, 0 to 18, each with inclusive bounds in one-decimal steps. Inputs are
        /// rounded to one decimal place first so that values between two ranges, such as 0.25,
        /// still fall into one of them.
        /// </summary>
        private static Range<double>[] _wdLevels = new Range<double>[] { 
            new Range<double>(0, 0.2),
            new Range<double>(0.3, 1.5),
            new Range<double>(1.6, 3.3),
            new Range<double>(3.4, 5.4),
            new Range<double>(5.5, 7.9),
            new Range<double>(8, 10.7),
            new Range<double>(10.8, 13.8),
            new Range<double>(13.9, 17.1),
            new Range<double>(17.2, 20.7),
            new Range<double>(20.8, 24.4),
            new Range<double>(24.5, 28.4),
            new Range<double>(28.5, 32.6),
            new Range<double>(32.7, 36.9),
            new Range<double>(37, 41.4),
            new Range<double>(41.5, 46.1),
            new Range<double>(46.2, 50.9),
            new Range<double>(51, 56),
            new Range<double>(56.1, 61.2),
            new Range<double>(61.3, Double.MaxValue),
        };

        /// <summary>
        /// One entry per level from 0 to 18; level 18 has no finite middle value.
        /// </summary>
        private static double[] _middleValue = new double[]{
            0, 1, 2, 4,7,9,12,16,19,23,26,31,35,39,44,49,54,59, Double.NaN
        };

        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            return GetWindLevel((float)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Get the wind level by <paramref name="windSpeed"/>
        /// </summary>
        /// <param name="windSpeed"></param>
        /// <returns>return [0~18], return -1 if windSpeed is NaN </returns>
        public static int GetWindLevel(double windSpeed)
        {
            if (double.IsNaN(windSpeed))
                return -1;
            double ws = Math.Round(windSpeed,1);
            // Single throws if no range matches, which happens for negative speeds.
            return Array.IndexOf(_wdLevels, _wdLevels.Single(w => w.Min <= ws && ws <= w.Max));
        }

        public static double GetMiddleValue(int level)
        {
            // Levels outside 0 to 18 throw IndexOutOfRangeException, and -1, the NaN marker, is
            // one of them.
            return _middleValue[level];
        }

        public static Range<double> GetLevelRange(int level)
        {
            return _wdLevels[level];
        }
    }
}
