/*
 * A single relay entry for RelayStatesControl: Header is the label, defaulting to the string
 * "Relay" and filled from XAML content, and Value is true, false or null as the owning control
 * decodes it from its bitmask.
 */
using System.Windows;

namespace WindRemoter
{
    [System.Windows.Markup.ContentProperty("Header")]
    public class RelayStatesItem:DependencyObject
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header",typeof(object),typeof(RelayStatesItem),
            new FrameworkPropertyMetadata("Relay"));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(bool?), typeof(RelayStatesItem),
            new FrameworkPropertyMetadata(null));

        public bool? Value
        {
            get { return (bool?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
