/*
 * A device connection panel much like TerminalPanel, but driven by a CoreConnectionState and
 * reporting user actions through two events: DoConnectDev with the typed connect string when the
 * remoter is inactive, and DisconnectDev when it is active. IsRemoterActived picks Connect or
 * Disconnect in OperationStates. RemoterState combined with that flag picks OnLine, Connecting or
 * Offline in RemotorStates, along with the button caption, whether the button is enabled and
 * whether the host box is editable. A user action disables the button until either input changes.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using LidarWare.Controls.WPF;
using System.Windows.Input;
using Wind.Data;

namespace WindRemoter
{
    #region TemplateVisualStateDefine
    [TemplateVisualState(GroupName = "OperationStates", Name = "Connect")]
    [TemplateVisualState(GroupName = "OperationStates", Name = "Disconnect")]

    [TemplateVisualState(GroupName = "RemotorStates", Name = "OnLine")]
    [TemplateVisualState(GroupName = "RemotorStates", Name = "Connecting")]
    [TemplateVisualState(GroupName = "RemotorStates", Name = "Offline")]

    #region partDefined
    [TemplatePart(Name = "PART_txtHost", Type = typeof(EditBox))]
    [TemplatePart(Name = "PART_btnChangeHost", Type = typeof(Button))]
    #endregion
    #endregion
    public class TerminalPanelLAN : Control
    {
        #region TempleatedChildrenDefine
        /// <summary>
        /// Found in OnApplyTemplate and null until then, which is why UpdateState and
        /// OnIsRemoterActivedChanged return early.
        /// </summary>
        private EditBox hostBox;
        private Button btnChange;
        public static readonly DependencyProperty HostURLProperty =
            DependencyProperty.Register("HostURL",
            typeof(string),
            typeof(TerminalPanelLAN),
            new FrameworkPropertyMetadata(null));

        public string HostURL
        {
            get { return (string)GetValue(HostURLProperty); }
            set { SetValue(HostURLProperty, value); }
        }

        /// <summary>
        /// Defaults to Disconnected, so before any update the panel shows Offline or Connecting
        /// depending on the flag.
        /// </summary>
        public static readonly DependencyProperty RemoterStateProperty =
            DependencyProperty.Register("RemoterState",
            typeof(CoreConnectionState),
            typeof(TerminalPanelLAN),
            new FrameworkPropertyMetadata(CoreConnectionState.Disconnected, OnRemoterStatePropertyChanged));

        /// <summary>
        /// The metadata gives no default, so the property starts as false, the bool default.
        /// </summary>
        public static readonly DependencyProperty IsRemoterActivedProperty =
               DependencyProperty.Register("IsRemoterActived", 
                typeof(bool),
                typeof(TerminalPanelLAN),
               new FrameworkPropertyMetadata(OnIsRemoterActivedPropertyChanged));

        /// <summary>
        /// Raised only from DoChangeHost, on the thread of the click or key press.
        /// </summary>
        public event EventHandler<DoConnectDevEventArgs> DoConnectDev;
        public event EventHandler DisconnectDev;

        public CoreConnectionState RemoterState
        {
            get { return (CoreConnectionState)GetValue(RemoterStateProperty); }
            set { SetValue(RemoterStateProperty, value); }
        }

        private static void OnRemoterStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TerminalPanelLAN)sender).UpdateState();
        }

        public bool IsRemoterActived
        {
            get { return (bool)GetValue(IsRemoterActivedProperty); }
            set { SetValue(IsRemoterActivedProperty, value); }
        }


        private static void OnIsRemoterActivedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TerminalPanelLAN)sender).OnIsRemoterActivedChanged();

        }
        private void OnIsRemoterActivedChanged()
        {
            // Before the template is applied there are no parts; OnApplyTemplate applies the state.
            if (btnChange == null)
                return;
            // Any change of the flag ends the wait begun in DoChangeHost by re-enabling the
            // button, before UpdateState applies its own rule.
            btnChange.IsEnabled = true;
            if (IsRemoterActived)
                System.Windows.VisualStateManager.GoToState(this, "Disconnect", true);
            else
                System.Windows.VisualStateManager.GoToState(this, "Connect", true);

            UpdateState();
        }
        #region OnApplyTemplate
        public override void OnApplyTemplate()
        {

            // Both parts must exist in the template with the declared types, or the following line
            // throws on a null reference.
            btnChange = Template.FindName("PART_btnChangeHost", this) as Button;
            btnChange.Click += new RoutedEventHandler(btnChange_Click);
            hostBox = Template.FindName("PART_txtHost", this) as EditBox;
            hostBox.KeyDown += hostBox_KeyDown;
 
            // Runs the flag and state logic once the parts are known, so values set earlier
            // appear.
            OnIsRemoterActivedChanged();
        }
        #endregion
        #endregion
        void hostBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return with a non-empty connect string acts; a button click acts even when the
            // box is empty.
            if (e.Key == Key.Return && !string.IsNullOrEmpty(hostBox.TextValue))
                DoChangeHost();
        }

        private void UpdateState()
        {
            // Before the template is applied there are no parts; OnApplyTemplate applies the state.
            if (hostBox == null || btnChange == null)
                return;
            // Combines RemoterState with IsRemoterActived; for example, Connected while inactive
            // shows OnLine with a read-only box and a disabled button.
            switch (RemoterState)
            {
                case CoreConnectionState.Disconnected:
                    // Active yet Disconnected shows Connecting with the disconnect caption (断开)
                    // and an enabled button; inactive shows Offline, the connect caption (连接) and
                    // an editable box.
                    if (IsRemoterActived)
                    {
                        hostBox.IsEditing = false;
                        btnChange.Content = "断开";
                        System.Windows.VisualStateManager.GoToState(this, "Connecting", true);
                    }
                    else
                    {
                        hostBox.IsEditing = true;
                        btnChange.Content = "连接";
                        System.Windows.VisualStateManager.GoToState(this, "Offline", true);
                    }
                    btnChange.IsEnabled = true;
                    break;
                case CoreConnectionState.Connected:
                    hostBox.IsEditing = false;
                    btnChange.Content = "断开";
                    if (!IsRemoterActived)
                        btnChange.IsEnabled = false;
                    else
                        btnChange.IsEnabled = true;
                    System.Windows.VisualStateManager.GoToState(this, "OnLine", true);
                    break;
                // Same button rule as Connected: only an active remoter can be disconnected from
                // here.
                case CoreConnectionState.Connecting:
                    System.Windows.VisualStateManager.GoToState(this, "Connecting", true);
                    btnChange.Content = "断开";
                    hostBox.IsEditing = false;
                    if (!IsRemoterActived)
                        btnChange.IsEnabled = false;
                    else
                        btnChange.IsEnabled = true;
                    break;
            }
        }

        void btnChange_Click(object sender, RoutedEventArgs e)
        {
            DoChangeHost();
        }
        private void DoChangeHost()
        {
            // The choice follows the flag rather than RemoterState, so a click while active always
            // raises DisconnectDev, even before a connection exists.
            if (IsRemoterActived)
            {
                if (null != DisconnectDev)
                {
                    // The button is disabled only when someone listens, so an unhandled click
                    // leaves it enabled.
                    btnChange.IsEnabled = false;
                    DisconnectDev(this, new EventArgs());
                }
            }
            else
            {
                if (null != DoConnectDev)
                {
                    btnChange.IsEnabled = false;
                    // DevConnectString is the box's text as typed, possibly empty for a click.
                    DoConnectDev(this, new DoConnectDevEventArgs() { DevConnectString = hostBox.TextValue });
                }
            }
        }

        /// <summary>
        /// Registers the TerminalPanelLAN theme style as the default, and that style must provide
        /// both template parts.
        /// </summary>
        static TerminalPanelLAN()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TerminalPanelLAN), new FrameworkPropertyMetadata(typeof(TerminalPanelLAN)));
              
        }
    }
}
