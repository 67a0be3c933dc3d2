/*
 * A button with an IsSelected flag that switches its template between the Selected and Unselected
 * visual states of the SelectVisual group. Every change of IsSelected moves to the matching state,
 * and OnApplyTemplate applies the current value again so that a flag set before the template
 * existed still shows.
 */
using System.Windows.Controls;
using System.Windows;

namespace WindRemoter
{
    [TemplateVisualState(Name = "Unselected", GroupName = "SelectVisual")]
    [TemplateVisualState(Name = "Selected", GroupName = "SelectVisual")]
    public class SelectedButton : System.Windows.Controls.Button
    {

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(SelectedButton),
            new UIPropertyMetadata(false, OnIsSelectedPropertyChanged));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((SelectedButton)sender).OnIsSelectedChanged((bool)args.NewValue);
        }

        /// <summary>
        /// GoToState is called with transitions enabled, so the template's animations between the
        /// two states play.
        /// </summary>
        private void OnIsSelectedChanged(bool isSelected)
        {
            if (isSelected)
                System.Windows.VisualStateManager.GoToState(this, "Selected", true);
            else
                System.Windows.VisualStateManager.GoToState(this, "Unselected", true);
        }

        #region OnApplyTemplate
        public override void OnApplyTemplate()
        {
            OnIsSelectedChanged(IsSelected);
        }
        #endregion

        #region StaticConstructor
        static SelectedButton()
        {
            // Lets the theme style keyed on SelectedButton replace the plain Button look.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SelectedButton), new FrameworkPropertyMetadata(typeof(SelectedButton)));
        }
        #endregion
    }

}
