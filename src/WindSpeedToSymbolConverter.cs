/*
 * Picks a wind symbol geometry for a boxed float wind speed by descending thresholds. The steps
 * are 1 and 2, then every 4 up to 40, then 50 and 60; each Level property is the symbol shown at
 * and above its value.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace WindRemoter
{
    public class WindSpeedToSymbolConverter :IValueConverter
    {
        #region IValueConverter members constants

        public Geometry Level0 { get; set; }
        public Geometry Level1 { get; set; }
        public Geometry Level2 { get; set; }
        public Geometry Level4 { get; set; }
        public Geometry Level8 { get; set; }
        public Geometry Level12 { get; set; }
        public Geometry Level16 { get; set; }
        public Geometry Level20 { get; set; }
        public Geometry Level24 { get; set; }
        public Geometry Level28 { get; set; }
        public Geometry Level32 { get; set; }
        public Geometry Level36 { get; set; }
        public Geometry Level40 { get; set; }
        public Geometry Level50 { get; set; }
        public Geometry Level60 { get; set; }

        #endregion

        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            Geometry ret = null;
            // Rounding to one decimal comes before the comparisons, so 19.96 becomes 20.0 and
            // selects Level20.
            double speed = Math.Round((float)value, 1);
            if (speed >= 60)
                ret = Level60;
            else if (speed >= 50)
                ret = Level50;
            else if (speed >= 40)
                ret = Level40;
            else if (speed >= 36)
                ret = Level36;
            else if (speed >= 32)
                ret = Level32;
            else if (speed >= 28)
                ret = Level28;
            else if (speed >= 24)
                ret = Level24;
            else if (speed >= 20)
                ret = Level20;
            else if (speed >= 16)
                ret = Level16;
            else if (speed >= 12)
                ret = Level12;
            else if (speed >= 8)
                ret = Level8;
            else if (speed >= 4)
                ret = Level4;
            else if (speed >= 2)
                ret = Level2;
            else if (speed >= 1)
                ret = Level1;
            else
                ret = Level0;
            // A Level property left unset makes the result null for its band.
            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
