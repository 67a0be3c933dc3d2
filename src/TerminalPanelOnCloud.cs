/*
 * Implements a templated WPF panel for reaching a device through the cloud. Its visual states
 * follow three dependency properties. IsRunning picks Running or NotRunning. AccessingStates picks
 * the access state, and ConnectingState picks a WDC state only while access is Ok. Clicking the
 * change button, or pressing Enter in the host box, raises DoConnectDev with the typed host name
 * when not running, or DisconnectDev when running. A separate login button opens a setup dialog
 * against the server URL from the application settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LidarWare.Controls.WPF;

namespace WindRemoter
{
    public class TerminalPanelOnCloud : Control
    {
        /// <summary>
        /// Template parts are looked up by name in OnApplyTemplate. They stay null until a template
        /// has been applied.
        /// </summary>
        private EditBox _hostBox = null;
        private Button _btnChange = null;
        private TextBlock _userNameBox = null;
        private Button _btnSetupLogin = null;

        /// <summary>
        /// Raised from DoChangeHost when IsRunning is false, carrying the host box text as DevName;
        /// a handler is expected to start the connection.
        /// </summary>
        public event EventHandler<RequestAccessDevEventArgs> DoConnectDev;
        public event EventHandler DisconnectDev;

        /// <summary>
        /// Holds only a value for bindings. No code in this class reads or reacts to it.
        /// </summary>
        public static readonly DependencyProperty WDCNameProperty = DependencyProperty.Register("WDCName", typeof(string), typeof(TerminalPanelOnCloud), new UIPropertyMetadata(null));
        public string WDCName
        {
            get { return (string)GetValue(WDCNameProperty); }
            set { SetValue(WDCNameProperty, value); }
        }

        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register("IsRunning", typeof(bool), typeof(TerminalPanelOnCloud), 
            new UIPropertyMetadata(false, OnIsRunningPropertyChanged));
        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }
        private static void OnIsRunningPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            TerminalPanelOnCloud ctl = (TerminalPanelOnCloud)sender;
            ctl.OnIsRunningChanged((bool)args.NewValue);
        }
        /// <summary>
        /// The state names must exist in the control template's visual state groups; GoToState does
        /// not throw for a missing name, so a typo only leaves the visuals unchanged.
        /// </summary>
        private void OnIsRunningChanged(bool isRunning)
        {
            if (isRunning)
                VisualStateManager.GoToState(this, "Running", true);
            else
                VisualStateManager.GoToState(this, "NotRunning", true);
        }

        public static readonly DependencyProperty AccessingStatesProperty = DependencyProperty.Register("AccessingStates", typeof(CloudConnectingStates), typeof(TerminalPanelOnCloud),
            new UIPropertyMetadata(CloudConnectingStates.Idle, OnAccessingStatesPropertyChanged));
        public CloudConnectingStates AccessingStates
        {
            get { return (CloudConnectingStates)GetValue(AccessingStatesProperty); }
            set { SetValue(AccessingStatesProperty, value); }
        }
        private static void OnAccessingStatesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            TerminalPanelOnCloud tp = (TerminalPanelOnCloud)sender;
            tp.OnAccessingStatesChanged((CloudConnectingStates)args.NewValue);
        }
        private void OnAccessingStatesChanged(CloudConnectingStates state)
        {
            switch (state)
            {
                case CloudConnectingStates.AccessDenied:
                    VisualStateManager.GoToState(this, "AccessDenied", true);
                    break;
                // ServerNotReachable shares the Connecting visual state. The cloud worker retries
                // after that failure, so the panel keeps showing a connection in progress.
                case CloudConnectingStates.Connecting:
                case CloudConnectingStates.ServerNotReachable:
                    VisualStateManager.GoToState(this, "Connecting", true);
                    break;
                case CloudConnectingStates.Idle:
                    VisualStateManager.GoToState(this, "Idle", true);
                    break;
                // Ok has no visual state of its own. It hands over to the current ConnectingState,
                // so the WDC state shown when access is granted is already up to date.
                case CloudConnectingStates.Ok:
                    OnConnectingStateChanged(ConnectingState);
                    break;
                case CloudConnectingStates.DevNotExists:
                    VisualStateManager.GoToState(this, "DevNotExists", true);
                    break;
            }
        }

        public static readonly DependencyProperty ConnectingStateProperty = DependencyProperty.Register("ConnectingState", typeof(Wind.Data.CoreConnectionState), typeof(TerminalPanelOnCloud),
            new UIPropertyMetadata(Wind.Data.CoreConnectionState.Offline, OnConnectingStatePropertyChanged));
        public Wind.Data.CoreConnectionState ConnectingState
        {
            get { return (Wind.Data.CoreConnectionState)GetValue(ConnectingStateProperty); }
            set { SetValue(ConnectingStateProperty, value); }
        }
        private static void OnConnectingStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            TerminalPanelOnCloud tp = (TerminalPanelOnCloud)sender;
            tp.OnConnectingStateChanged((Wind.Data.CoreConnectionState)args.NewValue);
        }

        private void OnConnectingStateChanged(Wind.Data.CoreConnectionState state)
        {
            // Device connection states matter only after cloud access succeeded. Before that, the
            // access visual state takes priority, and changes to ConnectingState are ignored until
            // AccessingStates becomes Ok.
            if (AccessingStates != CloudConnectingStates.Ok)
                return;
            switch (state)
            {
                case Wind.Data.CoreConnectionState.Offline:
                    VisualStateManager.GoToState(this, "WDCOffLine", true);
                    break;
                case Wind.Data.CoreConnectionState.Connecting:
                    VisualStateManager.GoToState(this, "WDCConnecting", true);
                    break;
                case Wind.Data.CoreConnectionState.Online:
                    VisualStateManager.GoToState(this, "WDCOnLine", true);
                    break;
                default:
                    break;
            }
        }

        static TerminalPanelOnCloud()
        {
            // Points the default style lookup at this type so the theme's style, and with it the
            // template carrying the PART_ names, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TerminalPanelOnCloud), new FrameworkPropertyMetadata(typeof(TerminalPanelOnCloud)));
        }
         
        public override void OnApplyTemplate()
        {
            _btnChange = Template.FindName("PART_btnChangeHost", this) as Button;
            _btnChange.Click += new RoutedEventHandler(btnChange_Click);
            _hostBox = Template.FindName("PART_txtHost", this) as EditBox;
            _hostBox.KeyDown += new KeyEventHandler(hostBox_KeyDown);
            _userNameBox = Template.FindName("txtUserName", this) as TextBlock;
            _btnSetupLogin = Template.FindName("btnStupLogin", this) as Button;
            _btnSetupLogin.Click += new RoutedEventHandler(_btnSetupLogin_Click);
            // Property-changed callbacks fire only on changes and never for default values, so the
            // current values are replayed here to put the new template into the matching visual
            // states.
            OnIsRunningChanged(IsRunning);
            OnAccessingStatesChanged(AccessingStates);
            OnConnectingStateChanged(ConnectingState);
            // Builds a throwaway proxy only to check whether stored identity information exists.
            // The user name line shows a greeting with the name on success and a login prompt
            // otherwise.
            WNDMX.MXProxy client = new WNDMX.MXProxy();
            client.ServiceURL = Properties.Settings.Default.Server;
            if (client.CheckIDInfo())
            {
                _userNameBox.Text = string.Format("你好, {0}", client.UserName);
            }
            else
            {
                _userNameBox.Text = "需要用户信息登录云端。";
            }
        }

        /// <summary>
        /// Opens the login setup dialog with its own proxy, so the background connection's proxy is
        /// not touched.
        /// </summary>
        void _btnSetupLogin_Click(object sender, RoutedEventArgs e)
        {
            WNDMX.LoginSetupDlg setupLogin = new WNDMX.LoginSetupDlg();
            WNDMX.MXProxy mxProxy = new WNDMX.MXProxy();
            mxProxy.ServiceURL = Properties.Settings.Default.Server;
            setupLogin.MXClient = mxProxy;
            // The dialog's starting screen depends on whether identity information is already
            // present: Sucessed when it is, LoginRequire when it is not.
            if (mxProxy.CheckIDInfo())
                setupLogin.InitReason = WNDMX.LoginResult.Sucessed;
            else
                setupLogin.InitReason = WNDMX.LoginResult.LoginRequire;
            if (setupLogin.ShowDialog() == true)
            {
                _userNameBox.Text = string.Format("欢迎，{0}", mxProxy.UserName);
            }
            // Logs out whatever the dialog result, so this proxy does not hold a session after the
            // dialog closes.
            mxProxy.Logout();
            mxProxy = null;
        }


        void btnChange_Click(object sender, RoutedEventArgs e)
        {
            DoChangeHost();
        }

        private void hostBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter is ignored only when the box is empty and the panel is not running. When
            // running, Enter with any text triggers a disconnect, because DoChangeHost checks
            // IsRunning first.
            if (e.Key == Key.Return && !string.IsNullOrEmpty(_hostBox.TextValue))
                DoChangeHost();
        }

        /// <summary>
        /// Acts as one toggle for both the button and the Enter key. For example, with IsRunning
        /// true, a click raises DisconnectDev and the host text is not read at all.
        /// </summary>
        private void DoChangeHost()
        {
            if (IsRunning)
            {
                if (DisconnectDev != null)
                    DisconnectDev(this, new EventArgs());
            }
            else
            {
                if (DoConnectDev != null)
                    DoConnectDev(this, new RequestAccessDevEventArgs() { DevName = _hostBox.TextValue });
            }
        }
    }

    /// <summary>
    /// Carries the device name typed in the host box to the DoConnectDev handler.
    /// </summary>
    public class RequestAccessDevEventArgs : EventArgs
    {
        public string DevName { get; set; }
    }
}
