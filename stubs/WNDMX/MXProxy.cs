// Stand-in for the cloud service's client and sign-in. The server that relays to lidars cannot be
// had: a signed-in session reaches, in process, a simulated lidar for each name (WND3000.Client's
// simulation). A user name and password handed over by LoginSetupDlg are kept for the process.
using System.Collections.Generic;
using WND3000.Client;
using WNDDAU.Data;
using WNDMX.WCService;

namespace WNDMX
{
    public enum LoginResult
    {
        Sucessed,
        LoginRequire
    }

    public class MXProxy
    {
        private static readonly object _identitySync = new object();
        private static string _keptUserName;
        private static string _keptPassword;

        public string ServiceURL { get; set; }

        public string UserName
        {
            get { return _keptUserName; }
        }

        /// <summary>
        /// The session's service client; null until Connect succeeds and after Logout.
        /// </summary>
        public WDCServiceClient Client { get; private set; }

        /// <summary>
        /// Whether an identity is kept to sign in with.
        /// </summary>
        public bool CheckIDInfo()
        {
            lock (_identitySync)
                return !string.IsNullOrEmpty(_keptUserName) && !string.IsNullOrEmpty(_keptPassword);
        }

        /// <summary>
        /// Opens a session with the kept identity; without one the service asks for a login.
        /// </summary>
        public LoginResult Connect()
        {
            if (!CheckIDInfo())
                return LoginResult.LoginRequire;
            if (Client == null)
                Client = new WDCServiceClient();
            return LoginResult.Sucessed;
        }

        /// <summary>
        /// Ends the session; the identity stays kept.
        /// </summary>
        public void Logout()
        {
            Client = null;
        }

        /// <summary>
        /// Keeps <paramref name="userName"/> and <paramref name="password"/>, both non-empty, as the
        /// identity and opens a session with it.
        /// </summary>
        public LoginResult SignIn(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                return LoginResult.LoginRequire;
            lock (_identitySync)
            {
                _keptUserName = userName;
                _keptPassword = password;
            }
            return Connect();
        }
    }
}

namespace WNDMX.WCService
{
    public class WDLidarInfo : ConnectionParameters
    {
    }

    public class WDLidarStates : LidarStates
    {
    }

    /// <summary>
    /// One session's access to the lidars behind the service.
    /// </summary>
    public class WDCServiceClient
    {
        private static readonly Dictionary<string, WND3000Proxy> _lidars = new Dictionary<string, WND3000Proxy>();
        private WND3000Proxy _lidar;

        /// <summary>
        /// The lidar named <paramref name="name"/>, which later calls reach; null for an empty name.
        /// </summary>
        public WDLidarInfo AccessLidar(string name, int accessMode)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            lock (_lidars)
            {
                if (!_lidars.TryGetValue(name, out _lidar))
                {
                    _lidar = new WND3000Proxy();
                    _lidar.Connect(name, 0);
                    _lidars.Add(name, _lidar);
                }
            }
            return _lidar.Describe(new WDLidarInfo());
        }

        public WDLidarStates GetRunningStates()
        {
            return _lidar.ReadStates(new WDLidarStates());
        }

        public System.DateTime? GetRealtimeWindDataAcqTime()
        {
            return _lidar.GetRealtimeDataTime();
        }

        public Wind.Data.WindDataBin GetRealtimeWind()
        {
            return _lidar.GetRealtimeData();
        }

        public void StartAcquisition(int resolution)
        {
            _lidar.StartAcq(resolution);
        }

        public void StopAcquisition()
        {
            _lidar.StopAcq();
        }

        public void BeginQueryRealtimeWindData(System.DateTime from, System.DateTime to)
        {
            _lidar.BeginQueryWindData(from, to);
        }

        public Wind.Data.WindDataBin ReadNextRealtimeWindData()
        {
            return _lidar.ReadNextRealtimeWindData();
        }
    }
}
