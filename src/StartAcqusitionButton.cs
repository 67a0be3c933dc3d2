/*
 * A Button whose only change is that its style and template come from the theme entry keyed on
 * StartAcqusitionButton.
 */
using System.Windows.Controls;
using System.Windows;

namespace WindRemoter
{
   public class StartAcqusitionButton : Button
    {
        static StartAcqusitionButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StartAcqusitionButton),
                new FrameworkPropertyMetadata(typeof(StartAcqusitionButton)));

        }
    }
}
