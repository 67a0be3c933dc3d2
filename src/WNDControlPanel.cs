/*
 * A control with no properties or behavior of its own; its whole look comes from the default style
 * registered for its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WindRemoter
{
    public class WNDControlPanel : Control
    {
        /// <summary>
        /// Makes WPF pick the theme style keyed by WNDControlPanel.
        /// </summary>
        static WNDControlPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WNDControlPanel),
                new FrameworkPropertyMetadata(typeof(WNDControlPanel)));
        
        }
    }
}
