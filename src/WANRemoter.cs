/*
 * Drives a cloud-hosted device through an MXProxy whose service URL comes from the application
 * settings. ActivingAsync starts a background thread that repeatedly runs WorkingProcess: log in,
 * look up the device by Consumer.DevInfo.Name, copy its info, then poll running states and wind
 * data every two seconds while Consumer.EnableActive is true. All results are written into the
 * shared Consumer object, which also carries the stop flag. Deactive blocks until the thread has
 * cleared _isRunning, so Consumer.EnableActive must be cleared first, as Dispose does.
 */
using System;
using System.Threading;
using LidarWare.Tools;
using WNDMX;
using WNDMX.WCService;
using System.Diagnostics;

namespace WindRemoter
{
    /// <summary>
    /// Remote access a Wind-Lidar device in Cloud.
    /// </summary>
    public class WANRemoter :IRemoterEndPoint, IDisposable
    {
        /// <summary>
        /// Shared by the worker thread and the acquisition and query calls. Those calls go through
        /// _client.Client, which WorkingProcess only uses after Connect succeeds.
        /// </summary>
        private MXProxy _client = null;
        /// <summary>
        /// Set before the worker thread starts and cleared when it ends. Deactive waits on it, so a
        /// Deactive right after ActivingAsync still waits for the thread.
        /// </summary>
        private bool _isRunning = false;

        public WANRemoter()
        {
            _client = new MXProxy();
            _client.ServiceURL = Properties.Settings.Default.Server;
        }

        public MXProxy Proxy
        {
            get
            {
                return _client;
            }
        }

        #region IRemoterEndPoint members
        /// <summary>
        /// An exception from WorkingProcess is traced and reported as ServerNotReachable, and the
        /// loop then runs WorkingProcess again. AccessDenied and DevNotExists end the loop and stay
        /// visible in CloudConnectingState.
        /// </summary>
        public override void ActivingAsync()
        {
            Thread work = new Thread((param) =>
            {
                #region loop...
                while (true)
                {
                    try
                    {
                        WorkingProcess();
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine(e);
                        Consumer.CloudConnectingState = CloudConnectingStates.ServerNotReachable;
                    }

                    // The stop flag is checked after every pass, so a pass that ended because
                    // EnableActive went false leaves the state Idle.
                    if (!Consumer.EnableActive)
                    {
                        Consumer.CloudConnectingState = CloudConnectingStates.Idle;
                        break;
                    }

                    if (Consumer.CloudConnectingState == CloudConnectingStates.AccessDenied
                        || Consumer.CloudConnectingState == CloudConnectingStates.DevNotExists)
                    {
                        break;
                    }

                }
                #endregion

                // Whatever ended the loop, the device is reported Offline before _isRunning is
                // cleared, so a waiting Deactive sees the final states.
                Consumer.CoreConnectionState = Wind.Data.CoreConnectionState.Offline;
                Consumer.States.ConnectionState = Wind.Data.CoreConnectionState.Offline;
                _isRunning = false;
            });

            _isRunning = true;
            work.Start();
        }

        /// <summary>
        /// Polls every 200 ms and never sets EnableActive itself. Without Dispose or another caller
        /// clearing it, the wait ends only when the worker stops on its own, such as after
        /// AccessDenied.
        /// </summary>
        public override void Deactive()
        {
            while(_isRunning)
            {
                Thread.Sleep(200);
            }
            Consumer.CoreConnectionState = Wind.Data.CoreConnectionState.Offline;
            Consumer.States.ConnectionState = Wind.Data.CoreConnectionState.Offline;
            Consumer.CloudConnectingState = CloudConnectingStates.Idle;
        }

        public LoginResult Login()
        {
            return _client.Connect();
        }

        /// <summary>
        /// Always reports true. Failures appear only as exceptions from the client.
        /// </summary>
        public override bool StartAcq(int resolution)
        {
            _client.Client.StartAcquisition(resolution);
            return true;
        }      

        public override void StopAcq()
        {
            _client.Client.StopAcquisition();
        }

        /// <summary>
        /// When Client is null this does nothing, and ReadNextRealtimeWindData then returns null.
        /// </summary>
        public override void BeginQueryWindData(DateTime dtFrom, DateTime dtTo)
        {
            if (_client.Client != null)
                _client.Client.BeginQueryRealtimeWindData(dtFrom, dtTo);
        }

        public override Wind.Data.WindDataBin ReadNextRealtimeWindData()
        {
            Wind.Data.WindDataBin ret = null;
            if (_client.Client != null)
            {
                ret = _client.Client.ReadNextRealtimeWindData();
            }
            return ret;
        }
        #endregion

        #region Links...

        /// <summary>
        /// called by <see cref="ActivingAsync()"/> to doing the winddata acquiring process.
        /// </summary>
        private void WorkingProcess()
        {
            // 等待连接服务器...
            Consumer.CloudConnectingState = CloudConnectingStates.Connecting;
            // 开始工作
            // >>> 用户身份，设备权限检查...
            // 连接服务器
            if (_client.Connect() != LoginResult.Sucessed)
            {
                // Any result other than Sucessed counts as denied, and the activation loop stops
                // retrying.
                Consumer.CloudConnectingState = CloudConnectingStates.AccessDenied;
                return;
            }

            // 检查设备是否存在...
            WDLidarInfo lidarInfo = _client.Client.AccessLidar(Consumer.DevInfo.Name.ToString(), 0);
            // A null result from AccessLidar means the cloud does not know this device name.
            if (lidarInfo == null)
            {
                Consumer.CloudConnectingState = CloudConnectingStates.DevNotExists;
                return;
            }

            Consumer.DevInfo.DevID = lidarInfo.DevID;
            Consumer.DevInfo.Name = lidarInfo.Name;
            Consumer.DevInfo.FirmwareVersion = lidarInfo.FirmwareVersion;
            Consumer.DevInfo.Model = lidarInfo.Model;
            Consumer.AvaliableDetectResolutions = lidarInfo.AvaliableDetectResolutions;
            Consumer.StorageTotalSpace = lidarInfo.TotalStorageSpace;
            // Set only after the device info is copied, so the panel's Ok state never shows stale
            // device details.
            Consumer.CloudConnectingState = CloudConnectingStates.Ok;

            #region loop...
            DateTime lastQueryDT = new DateTime();
            while (Consumer.EnableActive)
            {
                // get states
                WDLidarStates states = _client.Client.GetRunningStates();
                // A null states reply skips the whole update but still sleeps, so the loop keeps
                // polling at the same two-second pace.
                if (states != null)
                {
                    if (states.AcquisitionStatu != Consumer.States.AcquisitionStatu && states.AcquisitionStatu != ItemStatu.Recording)
                    {
                        // 获取最新运行状态
                        Consumer.States.AcquisitionStatu = _client.Client.GetRunningStates().AcquisitionStatu;
                    }

                    Consumer.States.ConnectionState = Wind.Data.CoreConnectionState.Online;
                    Consumer.CoreConnectionState = Wind.Data.CoreConnectionState.Online;

                    // 磁盘使用...
                    Consumer.StorageUsed = states.StorageUsed;
                    // 采集结果...
                    Consumer.States.IsReady = states.IsReady;
                    Consumer.States.AcquisitionStatu = states.AcquisitionStatu;
                    // 状态响应...
                    Consumer.States.ErrorByte = states.ErrorByte;
                    // 设备监测...
                    Consumer.States.LaserTemperature1 = states.LaserTemperature1;
                    Consumer.States.LaserTemperature2 = states.LaserTemperature2;
                    Consumer.States.LaserCurrent = states.LaserCurrent;
                    Consumer.States.Energy = states.Energy;
                    Consumer.States.Frequency = states.Frequency;
                    Consumer.States.Location = states.Location;

                    Consumer.Resolution = states.Resolution;

                    GeoLocation wsGPS = new GeoLocation();
                    if (states.Location != null)
                    {
                        wsGPS.Altitude = states.Location.Altitude;
                        wsGPS.Latitude = states.Location.Latitude;
                        wsGPS.Longitude = states.Location.Longitude;
                    }

                    // 风数据...
                    DateTime? dt = _client.Client.GetRealtimeWindDataAcqTime();
                    // lastQueryDT starts at DateTime's default value, so the first reported
                    // acquisition time always triggers a fetch. After that, wind data is fetched
                    // only when the time changes, for example once per new profile rather than
                    // every two seconds.
                    if (dt.HasValue && lastQueryDT != dt.Value)
                    {
                        Consumer.WindData = _client.Client.GetRealtimeWind();
                        lastQueryDT = dt.Value;
                    }
                }                
                Thread.Sleep(2000);
            }
            #endregion

            // Logout errors are only traced, so a failed logout still lets the worker finish and
            // clear _isRunning.
            try
            {
                _client.Logout();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }

            _isRunning = false;
        }
        #endregion       

        #region members of IDisposable

        /// <summary>
        /// Clearing EnableActive first is required. Deactive only waits, and the worker's loop
        /// exits on that flag.
        /// </summary>
        public void Dispose()
        {
            Consumer.EnableActive = false;
            Deactive();
        }

        #endregion
    }

    /// <summary>
    /// Pairs the old and new cloud connection states of a single transition.
    /// </summary>
    public class CloudConnectionStateChangedEventArgs : EventArgs
    {
        public CloudConnectingStates NewState { get; set; }
        public CloudConnectingStates OldState { get; set; }
    }
}
