/*
 * Shows a row of relay indicators whose values are decoded from the integer bitmask in
 * RelayStates. RelayStatesItem objects declared as XAML content fill RelayItems. Every change to
 * that collection, and every change of RelayStates after the template has been applied, recomputes
 * each item's Value.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace WindRemoter
{
    [ContentProperty("RelayItems")]
    public class RelayStatesControl : Control
    {
        /// <summary>
        /// Created once in the constructor and exposed read-only, so the subscription made there
        /// stays valid for the control's lifetime.
        /// </summary>
        readonly ObservableCollection<RelayStatesItem> _relayItems;

        public RelayStatesControl()
        {
            _relayItems = new ObservableCollection<RelayStatesItem>();
            _relayItems.CollectionChanged += _relayItems_CollectionChanged;             
        }
        public static readonly DependencyProperty RelayStatesProperty =
            DependencyProperty.Register("RelayStates", typeof(int?), typeof(RelayStatesControl),
            new FrameworkPropertyMetadata(null, OnRelayStatesPropertyChanged));
        public int? RelayStates
        {
            get { return (int?)GetValue(RelayStatesProperty); }
            set { SetValue(RelayStatesProperty, value); }
        }

        private static void OnRelayStatesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((RelayStatesControl)sender).OnRelayStatesChanged();
        }
        /// <summary>
        /// Holds back RelayStates changes that arrive before the template, since OnApplyTemplate
        /// computes the values itself.
        /// </summary>
        private bool _templateApplied = false;
        private void OnRelayStatesChanged()
        {
            if (_templateApplied)
            {
                UpdateRelayItemState();
            }
        }
      
        public ObservableCollection<RelayStatesItem> RelayItems
        {
            get { return _relayItems; }
        }

        private void _relayItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateRelayItemState();
        }

        private void UpdateRelayItemState()
        {
            // Item i reads bit i, lowest bit first, and is true when that bit is clear:
            // RelayStates 5 (binary 101) with three items gives false, true, false.
            if (RelayStates.HasValue)
            {
                int b = 0x01;
                foreach (var item in RelayItems)
                {
                    item.Value = (RelayStates & b) == 0;
                    b = b << 1;
                }
            }
            else
            {
                // Without a RelayStates value every item becomes null.
                foreach (var item in RelayItems)
                    item.Value = null;
            }
        }

        public override void OnApplyTemplate()
        {
            // Values are computed before the flag is set, so later RelayStates changes take the
            // live path.
            UpdateRelayItemState();
            _templateApplied = true;
        }

        static RelayStatesControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RelayStatesControl),
                new FrameworkPropertyMetadata(typeof(RelayStatesControl)));
        }
    }    
}
