/*
 * A connection panel with a host edit box and a single connect or disconnect button that reports
 * user requests through the RequestChangedHost event and does not connect by itself. Two inputs
 * drive its look. IsRemoterActived selects Connect or Disconnect in the OperationStates group.
 * ConnectionState together with that flag selects OnLine, Connecting or Offline, the button
 * caption and whether the box can be edited. Pressing the button, or Return with text in the box,
 * raises the event and disables the button until one of the inputs changes. Both state methods do
 * nothing until OnApplyTemplate has found the parts.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using LidarWare.Controls.WPF;
using System.Windows.Input;
using LidarWare.Tools;

namespace WindRemoter
{
    #region TemplateVisualStateDefine
    [TemplateVisualState(GroupName = "OperationStates", Name = "Connect")]
    [TemplateVisualState(GroupName = "OperationStates", Name = "Disconnect")]

    [TemplateVisualState(GroupName = "ConnectionStates", Name = "OnLine")]
    [TemplateVisualState(GroupName = "ConnectionStates", Name = "Connecting")]
    [TemplateVisualState(GroupName = "ConnectionStates", Name = "Offline")]

    #region partDefined
    [TemplatePart(Name = "PART_txtHost", Type = typeof(EditBox))]
    [TemplatePart(Name = "PART_btnChangeHost", Type = typeof(Button))]
    #endregion
    #endregion
    public class TerminalPanel : Control
    {
        #region TempleatedChildrenDefine
        /// <summary>
        /// Both parts are taken from the template in OnApplyTemplate and stay null before it, which
        /// the state methods test for.
        /// </summary>
        private EditBox hostBox;
        private Button btnChange;
        public static readonly DependencyProperty HostURLProperty =
            DependencyProperty.Register("HostURL",
            typeof(string),
            typeof(TerminalPanel),
            new FrameworkPropertyMetadata(null));

        public string HostURL
        {
            get { return (string)GetValue(HostURLProperty); }
            set { SetValue(HostURLProperty, value); }
        }

        public static readonly DependencyProperty ConnectionStateProperty =
            DependencyProperty.Register("ConnectionState",
            typeof(RemoterState),
            typeof(TerminalPanel),
            new UIPropertyMetadata(RemoterState.Disconnected, OnConnectionStatePropertyChanged));

        /// <summary>
        /// Defaults to false, meaning the remoter is off; a change re-enables the button and
        /// reapplies both state groups.
        /// </summary>
        public static readonly DependencyProperty IsRemoterActivedProperty =
               DependencyProperty.Register("IsRemoterActived", typeof(bool), typeof(TerminalPanel),
               new FrameworkPropertyMetadata(false, OnIsRemoterActivedPropertyChanged));

        public event EventHandler<RequestChangeHostEventArgs> RequestChangedHost;      

        public RemoterState ConnectionState
        {
            get { return (RemoterState)GetValue(ConnectionStateProperty); }
            set { SetValue(ConnectionStateProperty, value); }
        }

        private static void OnConnectionStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TerminalPanel)sender).UpdateState();
        }

        public bool IsRemoterActived
        {
            get { return (bool)GetValue(IsRemoterActivedProperty); }
            set { SetValue(IsRemoterActivedProperty, value); }
        }


        private static void OnIsRemoterActivedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TerminalPanel)sender).OnIsRemoterActivedChanged();

        }
        private void OnIsRemoterActivedChanged()
        {
            // Before the template is applied there are no parts; OnApplyTemplate applies the state.
            if (btnChange == null)
                return;
            // Re-enables the button that DoChangeHost disabled; UpdateState below may disable it
            // again when the remoter is inactive but still Connected or Connecting.
            btnChange.IsEnabled = true;
            if (IsRemoterActived)
                System.Windows.VisualStateManager.GoToState(this, "Disconnect", true);
            else
                System.Windows.VisualStateManager.GoToState(this, "Connect", true);

            UpdateState();
        }
        public override void OnApplyTemplate()
        {

            // The template must contain both named parts of the declared types; otherwise the as
            // cast yields null and the next line throws.
            btnChange = Template.FindName("PART_btnChangeHost", this) as Button;
            btnChange.Click += new RoutedEventHandler(btnChange_Click);
            hostBox = Template.FindName("PART_txtHost", this) as EditBox;
            hostBox.KeyDown += hostBox_KeyDown;
      
            // Applies the current flag and connection state now that the parts exist.
            OnIsRemoterActivedChanged();
        }
        #endregion
      
        void hostBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return with an empty box is ignored, while the button itself raises the request even
            // with no text.
            if (e.Key == Key.Return && !string.IsNullOrEmpty(hostBox.TextValue))
                DoChangeHost();
        }

        void btnChange_Click(object sender, RoutedEventArgs e)
        {
            DoChangeHost();
        }
        private void DoChangeHost()
        {
            // When active the request carries only ActiveRemoter false, asking to turn the remoter
            // off; when inactive it carries the typed host with ActiveRemoter true.
            if (IsRemoterActived)
            {
                if (null != RequestChangedHost)
                {
                    // Disabled only when a handler exists, so with no subscriber nothing happens
                    // and the button stays usable.
                    btnChange.IsEnabled = false;
                    RequestChangedHost(this, new RequestChangeHostEventArgs() { ActiveRemoter = false });
                }
            }
            else
            {
                if (null != RequestChangedHost)
                {
                    btnChange.IsEnabled = false;
                    RequestChangedHost(this, new RequestChangeHostEventArgs() { HostURL = hostBox.TextValue, ActiveRemoter = true });
                }
            }
        }
        void UpdateState()
        {
            // Before the template is applied there are no parts; OnApplyTemplate applies the state.
            if (hostBox == null || btnChange == null)
                return;
            // A value with no matching case leaves the parts as they are.
            switch (ConnectionState)
            {
                case RemoterState.Disconnected:
                    // Active but still disconnected is shown as Connecting with the disconnect
                    // caption (断开), and the still-enabled button then asks to deactivate; inactive
                    // shows Offline with the connect caption (连接) and an editable host.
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
                case RemoterState.Connected:
                    hostBox.IsEditing = false;
                    btnChange.Content = "断开";
                    // While connected, the button works only if this panel's remoter is active;
                    // the box stays read-only either way.
                    if (!IsRemoterActived)
                        btnChange.IsEnabled = false;
                    else
                        btnChange.IsEnabled = true;
                    System.Windows.VisualStateManager.GoToState(this, "OnLine", true);
                    break;
                // Connecting follows the same button rule as Connected but shows the Connecting
                // visual state.
                case RemoterState.Connecting:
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
        /// <summary>
        /// Lets the theme style keyed on TerminalPanel supply the template holding both parts.
        /// </summary>
        static TerminalPanel()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TerminalPanel), new FrameworkPropertyMetadata(typeof(TerminalPanel)));

        }
 
    }
}
