/*
 * Maps a boxed float wind speed to a solid brush in the color Palette gives for that speed.
 */
using System;
using System.Windows.Media;
using LidarWare.Controls.WPF;
using System.Windows;
using System.Windows.Data;

namespace WindRemoter
{
    public class WindSpeedToColorConverter :DependencyObject, IValueConverter
    {		
        /// <summary>
        /// Declared as a dependency property so the palette can be set or bound in XAML. While it
        /// is null, Convert returns a null brush.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register("Palette", typeof(IRangePalette), typeof(WindSpeedToColorConverter),
            new UIPropertyMetadata(null));
        public IRangePalette Palette
        {
            get { return (IRangePalette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null passes through. Any non-null value must be a boxed float, or the unboxing cast
            // throws.
            if (value == null)
                return null;
            float speed = (float)value;
            Brush ret = null;
            if (Palette != null)
                ret = new SolidColorBrush(Palette.GetColorByRange(speed));
            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }
}
