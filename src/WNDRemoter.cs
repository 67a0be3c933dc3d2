/*
 * Keeps one shared instance whose state is published to binders through PropertyChanged. Setting
 * EndPoint hands this object to the endpoint as its consumer. Most setters go through SetProperty,
 * which stores a value and raises PropertyChanged only on a real change. Resolution and the two
 * connection states also raise a typed event that carries the old and new value. WindData raises
 * its event on every set, whether or not the value changed. EnableActive, Deactive, StartAcq and
 * StopAcq pass straight to the endpoint, and while none is set they do nothing or return false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LidarWare.Tools;
using Wind.Data;

namespace WindRemoter
{
    /// <summary>
    /// The core that the window and both remoters share: the chosen endpoint fills in the device's
    /// identity, states and wind data, and the window follows them.
    /// </summary>
    public class WNDRemoter : NotifyObject
    {
        /// <summary>
        /// Built once when the type is initialised, so every caller of Instance shares the same
        /// state and events.
        /// </summary>
        private static readonly WNDRemoter _instance = new WNDRemoter();

        private IRemoterEndPoint _endPoint;
        private string _address;
        /// <summary>
        /// Readonly, so the same object lives as long as the remoter and a binding to DevInfo never
        /// goes stale; only its properties change.
        /// </summary>
        private readonly LidarDevInfo _devInfo = new LidarDevInfo();
        /// <summary>
        /// Readonly for the same reason; the running values change inside it, and each one notifies
        /// through its own SetProperty.
        /// </summary>
        private readonly LidarRunningStates _states = new LidarRunningStates();
        /// <summary>
        /// SetProperty compares arrays by reference, so a new array with equal contents still
        /// notifies, while changing items in place raises nothing.
        /// </summary>
        private float[] _avaliableDetectResolutions;
        private long _storageTotalSpace;
        private long _storageUsed;
        private float _resolution;
        private CoreConnectionState _coreConnectionState = CoreConnectionState.Disconnected;
        private CloudConnectingStates _cloudConnectingState = CloudConnectingStates.Idle;
        private WindDataBin _windData;
        /// <summary>
        /// Volatile so that a read on another thread, such as an endpoint worker's, sees the latest
        /// value without a lock.
        /// </summary>
        private volatile bool _enableActive;

        public event EventHandler<DetectParametersChangedEventArgs> DetectParametersChanged;
        public event EventHandler<CoreConnectionStateChangedEventArgs> CoreConnectionStateChanged;
        public event EventHandler<CloudConnectionStateChangedEventArgs> CloudConnectingStateChanged;
        public event EventHandler<RealtimeWindDataChangedEventArgs> RealtimeWindDataChanged;

        public static WNDRemoter Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The transport in use; the endpoint gets this remoter as its consumer.
        /// </summary>
        public IRemoterEndPoint EndPoint
        {
            get { return _endPoint; }
            set
            {
                // A null endpoint is accepted; the remoter then runs with no transport and its
                // pass-through calls do nothing.
                _endPoint = value;
                if (_endPoint != null)
                    _endPoint.Consumer = this;
                // Raised on every set, even when the same endpoint is set again, because this
                // setter skips SetProperty.
                OnPropertyChanged();
            }
        }

        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        public LidarDevInfo DevInfo
        {
            get { return _devInfo; }
        }

        public LidarRunningStates States
        {
            get { return _states; }
        }

        public float[] AvaliableDetectResolutions
        {
            get { return _avaliableDetectResolutions; }
            set { SetProperty(ref _avaliableDetectResolutions, value); }
        }

        public long StorageTotalSpace
        {
            get { return _storageTotalSpace; }
            set { SetProperty(ref _storageTotalSpace, value); }
        }

        public long StorageUsed
        {
            get { return _storageUsed; }
            set { SetProperty(ref _storageUsed, value); }
        }

        public float Resolution
        {
            get { return _resolution; }
            set
            {
                // Taken before SetProperty overwrites the field, so the event can report both
                // values.
                float oldResolution = _resolution;
                // The event comes after PropertyChanged and only on a real change; setting 30
                // while it is already 30 raises neither.
                if (SetProperty(ref _resolution, value) && null != DetectParametersChanged)
                    DetectParametersChanged(this, new DetectParametersChangedEventArgs() { OldResolution = oldResolution, NewResolution = value });
            }
        }

        public CoreConnectionState CoreConnectionState
        {
            get { return _coreConnectionState; }
            set
            {
                // The old state is kept for the event, which, as with Resolution, fires only when
                // the state really changes.
                CoreConnectionState oldState = _coreConnectionState;
                if (SetProperty(ref _coreConnectionState, value) && null != CoreConnectionStateChanged)
                    CoreConnectionStateChanged(this, new CoreConnectionStateChangedEventArgs() { OldState = oldState, NewState = value });
            }
        }

        public CloudConnectingStates CloudConnectingState
        {
            get { return _cloudConnectingState; }
            set
            {
                CloudConnectingStates oldState = _cloudConnectingState;
                if (SetProperty(ref _cloudConnectingState, value) && null != CloudConnectingStateChanged)
                    CloudConnectingStateChanged(this, new CloudConnectionStateChangedEventArgs() { OldState = oldState, NewState = value });
            }
        }

        /// <summary>
        /// The newest wind profile; each one set raises RealtimeWindDataChanged.
        /// </summary>
        public WindDataBin WindData
        {
            get { return _windData; }
            set
            {
                // There is no equality check here, so setting the same bin twice raises
                // RealtimeWindDataChanged twice.
                WindDataBin oldData = _windData;
                _windData = value;
                if (null != RealtimeWindDataChanged)
                    RealtimeWindDataChanged(this, new RealtimeWindDataChangedEventArgs() { OldWindData = oldData, NewWindData = value });
            }
        }

        /// <summary>
        /// Turning it on starts the endpoint's worker; turning it off lets the worker end by itself.
        /// </summary>
        public bool EnableActive
        {
            get { return _enableActive; }
            set
            {
                // Setting true while already true returns at once, so the endpoint's ActivingAsync
                // is not started a second time.
                if (_enableActive == value)
                    return;
                _enableActive = value;
                OnPropertyChanged();
                // The flag is stored and announced before ActivingAsync is called, so the endpoint
                // already reads true when it starts. With no endpoint, only the flag changes.
                if (value && _endPoint != null)
                    _endPoint.ActivingAsync();
            }
        }

        /// <summary>
        /// Switches the connection off and waits for the endpoint to end it.
        /// </summary>
        public void Deactive()
        {
            // The flag goes false first, so whatever watches EnableActive sees the stop before the
            // endpoint's Deactive runs.
            EnableActive = false;
            if (_endPoint != null)
                _endPoint.Deactive();
        }

        public bool StartAcq(int resolution)
        {
            // Short-circuits to false with no endpoint, so a false result may mean either that
            // there is no transport or that the endpoint refused the resolution.
            return _endPoint != null && _endPoint.StartAcq(resolution);
        }

        public void StopAcq()
        {
            // Does nothing while no endpoint is set.
            if (_endPoint != null)
                _endPoint.StopAcq();
        }
    }

    /// <summary>
    /// The connected device's identity.
    /// </summary>
    public class LidarDevInfo
    {
        /// <summary>
        /// These properties raise no change notice, so a change made after a binding has read them
        /// is not shown.
        /// </summary>
        public string DevID { get; set; }
        public string Name { get; set; }
        public string FirmwareVersion { get; set; }
        public string Model { get; set; }
    }

    /// <summary>
    /// The connected device's running states, each notifying its changes.
    /// </summary>
    public class LidarRunningStates : NotifyObject
    {
        /// <summary>
        /// Acquisition starts as IDLE until the first reading arrives.
        /// </summary>
        private ItemStatu _acquisitionStatu = ItemStatu.IDLE;
        private CoreConnectionState _connectionState;
        private bool _isReady;
        private int _errorByte;
        /// <summary>
        /// The measured values start as NaN and stay so until a reading is set. Setting NaN again
        /// raises nothing, because float equality treats NaN as equal to NaN.
        /// </summary>
        private float _laserTemperature1 = float.NaN;
        private float _laserTemperature2 = float.NaN;
        private float _laserCurrent = float.NaN;
        private double _energy = double.NaN;
        private double _frequency = double.NaN;
        /// <summary>
        /// Null until a reading supplies a location.
        /// </summary>
        private GeoLocation _location;

        public ItemStatu AcquisitionStatu
        {
            get { return _acquisitionStatu; }
            set { SetProperty(ref _acquisitionStatu, value); }
        }

        public CoreConnectionState ConnectionState
        {
            get { return _connectionState; }
            set { SetProperty(ref _connectionState, value); }
        }

        public bool IsReady
        {
            get { return _isReady; }
            set { SetProperty(ref _isReady, value); }
        }

        public int ErrorByte
        {
            get { return _errorByte; }
            set { SetProperty(ref _errorByte, value); }
        }

        public float LaserTemperature1
        {
            get { return _laserTemperature1; }
            set { SetProperty(ref _laserTemperature1, value); }
        }

        public float LaserTemperature2
        {
            get { return _laserTemperature2; }
            set { SetProperty(ref _laserTemperature2, value); }
        }

        public float LaserCurrent
        {
            get { return _laserCurrent; }
            set { SetProperty(ref _laserCurrent, value); }
        }

        public double Energy
        {
            get { return _energy; }
            set { SetProperty(ref _energy, value); }
        }

        public double Frequency
        {
            get { return _frequency; }
            set { SetProperty(ref _frequency, value); }
        }

        public GeoLocation Location
        {
            get { return _location; }
            set { SetProperty(ref _location, value); }
        }
    }

    /// <summary>
    /// Raises PropertyChanged for the properties that change through SetProperty.
    /// </summary>
    public abstract class NotifyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null, and the notice is skipped.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores <paramref name="value"/> and notifies; returns false, with no notice, when the
        /// value is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The type's default comparer decides equality: value equality for numbers and enums,
            // string equality for text, and reference equality for arrays and most classes.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            // The field is stored before the notice, so handlers that read the property see the
            // new value.
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
