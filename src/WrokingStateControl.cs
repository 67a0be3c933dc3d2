/*
 * A control holding a three-valued working flag and an arbitrary description object for its
 * template to show. It has no change callbacks, visual states or template parts.
 */
using System.Windows;
using System.Windows.Controls;

namespace WindRemoter
{
    public class WrokingStateControl : Control
    {
        #region Register Dependency Property
        /// <summary>
        /// A nullable bool allows null as a third state besides true and false; the default is
        /// false.
        /// </summary>
        public static readonly DependencyProperty IsWorkingProperty =
            DependencyProperty.Register("IsWorking", typeof(bool?), typeof(WrokingStateControl),
                new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Typed as object, so any content can be assigned; until it is set, the default is the
        /// literal string "Description".
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(object), typeof(WrokingStateControl),
                new FrameworkPropertyMetadata("Description"));

        #endregion

        #region IsWorking Property
        public bool? IsWorking
        {
            get { return (bool?)GetValue(IsWorkingProperty); }
            set { SetValue(IsWorkingProperty, value); }
        }
        #endregion

        #region Description Property
        public object Description
        {
            get { return GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        #endregion


        static WrokingStateControl()
        {
            // Makes WPF apply the theme style keyed by WrokingStateControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WrokingStateControl),
                new FrameworkPropertyMetadata(typeof(WrokingStateControl)));
        }

    }
}
