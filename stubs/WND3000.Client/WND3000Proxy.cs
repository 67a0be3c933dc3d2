// Stand-in for the WND3000 lidar's LAN client. The device cannot be had, so this simulates one
// lidar in process: it connects to any non-empty address, starts and stops acquisition, and while
// working makes a wind profile at most once a second from a simple wind-profile model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LidarWare.Tools;
using Wind.Data;
using WNDDAU.Data;

namespace WND3000.Client
{
    public class WND3000Proxy
    {
        private const float MaxRange = 1500f;
        private static readonly float[] DetectResolutions = { 15f, 30f, 60f };

        private readonly object _sync = new object();
        private readonly List<WindDataBin> _bins = new List<WindDataBin>();
        private readonly GeoLocation _location = new GeoLocation { Longitude = 116.39, Latitude = 39.91, Altitude = 52 };
        private string _name;
        private ItemStatu _acquisitionStatu = ItemStatu.IDLE;
        private float _resolution = DetectResolutions[0];
        private Queue<WindDataBin> _query = new Queue<WindDataBin>();

        /// <summary>
        /// Connects to the lidar at <paramref name="address"/>. An empty address answers nothing:
        /// the call throws after a short wait, as a connect that times out.
        /// </summary>
        public ConnectionParameters Connect(string address, int port)
        {
            if (string.IsNullOrEmpty(address))
            {
                Thread.Sleep(500);
                throw new TimeoutException("No lidar answered.");
            }
            lock (_sync)
                _name = address;
            return Describe(new ConnectionParameters());
        }

        /// <summary>
        /// Fills <paramref name="info"/> with this lidar's identity and capacity.
        /// </summary>
        public T Describe<T>(T info) where T : ConnectionParameters
        {
            info.DevID = "WND3000-" + _name.ToUpperInvariant();
            info.Name = _name;
            info.FirmwareVersion = "1.0";
            info.Model = "WND3000";
            info.AvaliableDetectResolutions = (float[])DetectResolutions.Clone();
            info.TotalStorageSpace = 64L * 1024 * 1024 * 1024;
            return info;
        }

        public LidarStates GetLidarStates()
        {
            return ReadStates(new LidarStates());
        }

        /// <summary>
        /// Fills <paramref name="states"/> with the lidar's present states.
        /// </summary>
        public T ReadStates<T>(T states) where T : LidarStates
        {
            lock (_sync)
            {
                MakeBin();
                bool working = _acquisitionStatu == ItemStatu.WORKING;
                double t = DateTime.Now.TimeOfDay.TotalSeconds;
                states.AcquisitionStatu = _acquisitionStatu;
                states.ConnectionState = _name == null ? CoreConnectionState.Disconnected : CoreConnectionState.Connected;
                states.StorageUsed = _bins.Sum(b => (long)b.Data.Length * sizeof(float));
                states.IsReady = _name != null;
                states.ErrorByte = 0;
                states.LaserTemperature1 = (float)(25 + Math.Sin(t / 600));
                states.LaserTemperature2 = (float)(26 + Math.Cos(t / 600));
                states.LaserCurrent = working ? 2.5f : 0f;
                states.Energy = working ? 10 : 0;
                states.Frequency = working ? 10000 : 0;
                states.Location = _location;
                states.Resolution = _resolution;
                return states;
            }
        }

        /// <summary>
        /// Starts acquiring at <paramref name="resolution"/> metres; a resolution the lidar does not
        /// offer starts nothing.
        /// </summary>
        public bool StartAcq(int resolution)
        {
            if (!DetectResolutions.Contains(resolution))
                return false;
            lock (_sync)
            {
                _resolution = resolution;
                _acquisitionStatu = ItemStatu.WORKING;
            }
            return true;
        }

        public void StopAcq()
        {
            lock (_sync)
                _acquisitionStatu = ItemStatu.IDLE;
        }

        /// <summary>
        /// The newest profile's time, or null before the first.
        /// </summary>
        public DateTime? GetRealtimeDataTime()
        {
            var bin = GetRealtimeData();
            return bin == null ? (DateTime?)null : bin.AcquiredTime;
        }

        public WindDataBin GetRealtimeData()
        {
            lock (_sync)
            {
                MakeBin();
                return _bins.LastOrDefault();
            }
        }

        public void BeginQueryWindData(DateTime from, DateTime to)
        {
            lock (_sync)
                _query = new Queue<WindDataBin>(_bins.Where(b => b.AcquiredTime >= from && b.AcquiredTime <= to));
        }

        /// <summary>
        /// The next profile of the query, oldest first, then null.
        /// </summary>
        public WindDataBin ReadNextRealtimeWindData()
        {
            lock (_sync)
                return _query.Count == 0 ? null : _query.Dequeue();
        }

        /// <summary>
        /// While working, makes a new profile when the last is a second old or more: a power-law
        /// wind speed that turns with height and drifts with time.
        /// </summary>
        private void MakeBin()
        {
            var now = DateTime.Now;
            if (_acquisitionStatu != ItemStatu.WORKING
                || (_bins.Count > 0 && (now - _bins[_bins.Count - 1].AcquiredTime).TotalSeconds < 1))
                return;
            double t = now.TimeOfDay.TotalSeconds;
            int heights = (int)(MaxRange / _resolution);
            var data = new float[heights * 5];
            for (int i = 0; i < heights; i++)
            {
                float range = _resolution * (i + 1);
                data[i * 5] = range;
                data[i * 5 + 1] = (float)(6 * Math.Pow(range / 100, 0.2) * (1 + 0.2 * Math.Sin(t / 120 + range / 500)));
                data[i * 5 + 2] = (float)((225 + range / 20 + 15 * Math.Sin(t / 300)) % 360);
                data[i * 5 + 3] = (float)(0.5 * Math.Sin(t / 30 + range / 200));
                data[i * 5 + 4] = (float)(25 - range / 100);
            }
            _bins.Add(new WindDataBin { AcquiredTime = now, Data = data });
        }
    }
}

namespace WNDDAU.Data
{
    public class ConnectionParameters
    {
        public string DevID { get; set; }
        public string Name { get; set; }
        public string FirmwareVersion { get; set; }
        public string Model { get; set; }
        public float[] AvaliableDetectResolutions { get; set; }
        public long TotalStorageSpace { get; set; }
    }

    public class LidarStates
    {
        public ItemStatu AcquisitionStatu { get; set; }
        public CoreConnectionState ConnectionState { get; set; }
        public long StorageUsed { get; set; }
        public bool IsReady { get; set; }
        public int ErrorByte { get; set; }
        public float LaserTemperature1 { get; set; }
        public float LaserTemperature2 { get; set; }
        public float LaserCurrent { get; set; }
        public double Energy { get; set; }
        public double Frequency { get; set; }
        public GeoLocation Location { get; set; }
        public float Resolution { get; set; }
    }
}
