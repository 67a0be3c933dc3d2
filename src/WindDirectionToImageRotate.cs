/*
 * Converts a boxed float wind direction into a rotation angle turned by 180 degrees, for example
 * 270 to 90.
 */
using System;
using System.Windows.Data;

namespace WindRemoter
{
    public class WindDirectionToImageRotate :System.Windows.Data.IValueConverter
    {
        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((float)value + 180d) % 360d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
