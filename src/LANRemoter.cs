/*
 * Connects to a device over the network through a WND3000Proxy and mirrors its identity, status
 * and latest wind data into the Consumer remoter. ActivingAsync starts a thread that keeps running
 * WorkingProcess while Consumer.EnableActive is true. Each pass connects, copies the device
 * description, then polls status and data every two seconds; an exception ends the pass, is
 * traced, and the loop connects again. Acquisition and query calls go straight to the proxy on the
 * caller's thread. Consumer must be assigned before ActivingAsync, because the thread reads it
 * without a null check.
 */
using System;
using WND3000.Client;
using Wind.Data;
using System.ServiceModel;
using WNDDAU.Data;
using System.Diagnostics;
using System.Windows.Controls;
using System.Threading;
using LidarWare.Tools;

namespace WindRemoter
{
    /// <summary>
    /// WCF callbacks are not marshalled to a synchronization context and may reenter while an
    /// outgoing call is in progress.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class LANRemoter : IRemoterEndPoint, IDisposable
    {
        WND3000Proxy _client = new WND3000Proxy();
        public LANRemoter()
        {

        }
     
        public override void ActivingAsync()
        {
            // The thread is a foreground thread and is not stored, so stopping it relies on
            // Consumer.EnableActive turning false.
            Thread thdClient = new Thread((param) =>
            {
                while (Consumer.EnableActive)
                {
                    try
                    {
                        // Returns only by throwing or when EnableActive goes false; an exception,
                        // such as one from connecting, is logged and the next iteration retries at
                        // once.
                        WorkingProcess();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex);
                    }
                }
                // Reached only after EnableActive is false, so the consumer ends in Disconnected
                // whether the last pass ended normally or by exception.
                Consumer.CoreConnectionState = CoreConnectionState.Disconnected;
            });
            thdClient.Start();
        }
   
        public override void Deactive()
        {
            if (Consumer != null)
            {
                // Polls every 200 ms and exits once the state is Disconnected or EnableActive is
                // true, then sets Disconnected.
                while (!(Consumer.CoreConnectionState == CoreConnectionState.Disconnected || Consumer.EnableActive))
                {
                    System.Threading.Thread.Sleep(200);
                }
                Consumer.CoreConnectionState = CoreConnectionState.Disconnected;
            }
        }

        public override bool StartAcq(int lidarResolution)
        {
            return _client.StartAcq(lidarResolution);
        }

        public override void StopAcq()
        {
            _client.StopAcq();
        }

        public override void BeginQueryWindData(DateTime dtFrom, DateTime dtTo)
        {
            _client.BeginQueryWindData(dtFrom, dtTo);
        }

        public override WindDataBin ReadNextRealtimeWindData()
        {
            return _client.ReadNextRealtimeWindData();
        }

        #region ActivingProcess
        private void WorkingProcess()
        {
            Consumer.CoreConnectionState = CoreConnectionState.Connecting;
            // Blocks while the proxy connects to the consumer's address on port 34563; any
            // exception goes back to the thread loop.
            var connParam = _client.Connect(Consumer.Address, 34563);
            Consumer.DevInfo.DevID = connParam.DevID;
            Consumer.DevInfo.Name = connParam.Name;
            Consumer.DevInfo.FirmwareVersion = connParam.FirmwareVersion;
            Consumer.DevInfo.Model = connParam.Model;
            Consumer.AvaliableDetectResolutions = connParam.AvaliableDetectResolutions;
            Consumer.StorageTotalSpace = connParam.TotalStorageSpace;
            // Both the states record and the core connection state become Connected only after the
            // device description has been copied.
            Consumer.States.ConnectionState = CoreConnectionState.Connected;
            Consumer.CoreConnectionState = CoreConnectionState.Connected;

            // Starts at DateTime's default value, so the first timestamp the device reports
            // triggers a fetch unless it equals that default.
            DateTime lastDataTime = new DateTime();
            while (Consumer.EnableActive)
            {
                UpdateState();
                var dataTime = _client.GetRealtimeDataTime();
                // Data is fetched only when the device reports a timestamp different from the last
                // one fetched; a null timestamp skips the fetch for this cycle.
                if (dataTime.HasValue && lastDataTime != dataTime.Value)
                {
                    Consumer.WindData = _client.GetRealtimeData();
                    lastDataTime = dataTime.Value;
                }

                // Two-second polling period, so a cleared EnableActive is noticed within about two
                // seconds plus the time of the proxy calls.
                System.Threading.Thread.Sleep(2000);

            }
        }

        private void UpdateState()
        {
            // Takes one status snapshot per poll, copies every field into the consumer and sets
            // Connected again each time.
            var states = _client.GetLidarStates();

            if (states.AcquisitionStatu != Consumer.States.AcquisitionStatu)
                if (states.AcquisitionStatu != ItemStatu.Normal)
                     Consumer.States.AcquisitionStatu =  _client.GetLidarStates().AcquisitionStatu;

            Consumer.States.AcquisitionStatu = states.AcquisitionStatu;
            Consumer.States.ConnectionState = states.ConnectionState;
            Consumer.CoreConnectionState = CoreConnectionState.Connected;
            Consumer.StorageUsed = states.StorageUsed;
            Consumer.States.IsReady = states.IsReady;
            Consumer.States.AcquisitionStatu = states.AcquisitionStatu;
            Consumer.States.ErrorByte = states.ErrorByte;
            Consumer.States.LaserTemperature1 = states.LaserTemperature1;
            Consumer.States.LaserTemperature2 = states.LaserTemperature2;
            Consumer.States.LaserCurrent = states.LaserCurrent;
            Consumer.States.Energy = states.Energy;
            Consumer.States.Frequency = states.Frequency;
            Consumer.States.Location = states.Location;
            Consumer.Resolution = states.Resolution;
        }
        #endregion

        #region IDiposable members

        /// <summary>
        /// Disposing runs Deactive, waiting as it does.
        /// </summary>
        public void Dispose()
        {
            Deactive();
        }
        #endregion
    }
}
