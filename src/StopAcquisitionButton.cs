/*
 * A Button styled through the theme entry keyed on StopAcquisitionButton, with an OnApplyTemplate
 * override that does nothing and does not call the base.
 */
using System.Windows.Controls;
using System.Windows;

namespace WindRemoter
{
   public class StopAcquisitionButton:Button
    {
        static StopAcquisitionButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(StopAcquisitionButton),
                new FrameworkPropertyMetadata(typeof(StopAcquisitionButton)));
        }

        public override void OnApplyTemplate()
        {
        }
    }
}
