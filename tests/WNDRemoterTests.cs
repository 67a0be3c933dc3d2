/*
 * Tests the shared WNDRemoter singleton against a LAN endpoint and a cloud endpoint. Each test
 * picks an EndPoint, sets the address or device name, and switches EnableActive on. It then polls
 * the remoter's state properties with WaitUntil, because connecting and acquisition finish
 * asynchronously rather than within the setter call. Handlers are attached before connecting and
 * detached in finally, and Deactive runs there too, so the next test starts from a switched-off
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using LidarWare.Tools;
using Wind.Data;
using WindRemoter;
using WNDMX;
using Xunit;

namespace WindRemoter.Tests
{
    /// <summary>
    /// Drives WNDRemoter.Instance as the main window does, through the simulated lidars of the
    /// stand-ins. Every test switches the connection off at its end and waits for the worker.
    /// </summary>
    [Collection("WNDRemoter.Instance")]
    public class WNDRemoterTests
    {
        /// <summary>
        /// There is only one instance for the whole process, so whatever state one test leaves
        /// behind is seen by the next; the xUnit collection stops these tests from running in
        /// parallel.
        /// </summary>
        private readonly WNDRemoter _remoter = WNDRemoter.Instance;

        /// <summary>
        /// Checks the condition before the clock, so a condition that already holds returns at
        /// once; otherwise it polls every 50 ms and fails the test after 15 seconds.
        /// </summary>
        private static void WaitUntil(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(15), "Timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Sets the endpoint and host before switching on, then blocks until the state is
        /// Connected. The LANRemoter is returned so a test can query it directly.
        /// </summary>
        private LANRemoter ConnectLAN(string host)
        {
            var lan = new LANRemoter();
            _remoter.EndPoint = lan;
            _remoter.Address = host;
            _remoter.EnableActive = true;
            WaitUntil(() => _remoter.CoreConnectionState == CoreConnectionState.Connected, "Connected");
            return lan;
        }

        [Fact]
        public void LAN_ConnectsByHostAddress_AndDisconnects()
        {
            var changes = new List<CoreConnectionStateChangedEventArgs>();
            // Events can be raised from another thread while the test reads the list, so both the
            // handler and the check take the same lock.
            EventHandler<CoreConnectionStateChangedEventArgs> onChanged = (s, e) => { lock (changes) changes.Add(e); };
            _remoter.CoreConnectionStateChanged += onChanged;
            try
            {
                ConnectLAN("lidar-lan-1");
                Assert.Equal("lidar-lan-1", _remoter.DevInfo.Name);
                Assert.Equal("WND3000", _remoter.DevInfo.Model);
                // The resolutions the device offers, which are expected to be the same for every
                // LAN host.
                Assert.Equal(new[] { 15f, 30f, 60f }, _remoter.AvaliableDetectResolutions);

                _remoter.EnableActive = false;
                WaitUntil(() => _remoter.CoreConnectionState == CoreConnectionState.Disconnected, "Disconnected");
                // Switching off is expected to report a Connected to Disconnected change, not only
                // to end in Disconnected.
                lock (changes)
                    Assert.Contains(changes, c => c.OldState == CoreConnectionState.Connected && c.NewState == CoreConnectionState.Disconnected);
            }
            finally
            {
                _remoter.CoreConnectionStateChanged -= onChanged;
                // Runs even when an assert fails, so a test that fails does not leave the shared
                // instance connected.
                _remoter.Deactive();
            }
        }

        [Fact]
        public void LAN_EmptyAddress_NeverConnects_AndSwitchesOff()
        {
            try
            {
                _remoter.EndPoint = new LANRemoter();
                _remoter.Address = "";
                _remoter.EnableActive = true;
                WaitUntil(() => _remoter.CoreConnectionState == CoreConnectionState.Connecting, "Connecting");
                // With no host, the remoter is expected to keep trying, which the test sees as
                // Connecting for a full 1.5 seconds, rather than failing or connecting.
                Thread.Sleep(1500);
                Assert.Equal(CoreConnectionState.Connecting, _remoter.CoreConnectionState);

                _remoter.EnableActive = false;
                WaitUntil(() => _remoter.CoreConnectionState == CoreConnectionState.Disconnected, "Disconnected");
            }
            finally
            {
                _remoter.Deactive();
            }
        }

        [Fact]
        public void LAN_StartAndStopAcquisition_BringsAndKeepsBins()
        {
            var bins = new List<WindDataBin>();
            EventHandler<RealtimeWindDataChangedEventArgs> onData = (s, e) => { lock (bins) bins.Add(e.NewWindData); };
            _remoter.RealtimeWindDataChanged += onData;
            try
            {
                var lan = ConnectLAN("lidar-lan-2");
                // The second offered resolution, which is 30 given the list the first test
                // asserts.
                float resolution = _remoter.AvaliableDetectResolutions[1];

                Assert.True(_remoter.StartAcq((int)resolution));
                WaitUntil(() => _remoter.States.AcquisitionStatu == ItemStatu.WORKING, "WORKING");
                WaitUntil(() => { lock (bins) return bins.Count >= 2; }, "two bins");
                var heights = WindDataHelper.ToWindRawDataArray(bins[0].Data).Select(r => r.Range).ToArray();
                Assert.NotEmpty(heights);
                for (int i = 0; i < heights.Length; i++)
                    Assert.Equal(resolution * (i + 1), heights[i]);

                _remoter.StopAcq();
                WaitUntil(() => _remoter.States.AcquisitionStatu == ItemStatu.IDLE, "IDLE");
                int count;
                // Snapshot of how many bins arrived before the rejected start, taken under the
                // handler's lock.
                lock (bins)
                    count = bins.Count;
                // A resolution the device does not offer starts nothing.
                Assert.False(_remoter.StartAcq(7));
                // The wait is long enough that any acquisition started by mistake would have added
                // bins or left the IDLE state.
                Thread.Sleep(2500);
                Assert.Equal(ItemStatu.IDLE, _remoter.States.AcquisitionStatu);
                lock (bins)
                    Assert.Equal(count, bins.Count);

                // Reads back, through the endpoint's query, the span from the first to the last
                // live bin. A null from ReadNextRealtimeWindData marks the end, and the times must
                // match the live ones in the same order.
                lan.BeginQueryWindData(bins[0].AcquiredTime, bins[count - 1].AcquiredTime);
                var read = new List<WindDataBin>();
                WindDataBin bin;
                while ((bin = lan.ReadNextRealtimeWindData()) != null)
                    read.Add(bin);
                Assert.Equal(bins.Select(b => b.AcquiredTime), read.Select(b => b.AcquiredTime));
            }
            finally
            {
                _remoter.RealtimeWindDataChanged -= onData;
                _remoter.Deactive();
            }
        }

        [Fact]
        public void Cloud_SignsIn_ThenConnectsByDeviceName_AndDisconnects()
        {
            var bins = new List<WindDataBin>();
            EventHandler<RealtimeWindDataChangedEventArgs> onData = (s, e) => { lock (bins) bins.Add(e.NewWindData); };
            _remoter.RealtimeWindDataChanged += onData;
            try
            {
                var wan = new WANRemoter();
                _remoter.EndPoint = wan;
                // No identity has been signed in yet, so naming a device is expected to end in
                // AccessDenied. MXProxy keeps the identity in static fields and never clears it,
                // so this step holds only if nothing in the process has signed in before.
                _remoter.DevInfo.Name = "cloud-lidar-1";
                _remoter.EnableActive = true;
                WaitUntil(() => _remoter.CloudConnectingState == CloudConnectingStates.AccessDenied, "AccessDenied");
                _remoter.Deactive();

                // The sign-in goes through a fresh MXProxy. Because the identity is static, it
                // also serves the proxy the remoter uses.
                Assert.Equal(LoginResult.Sucessed, new MXProxy().SignIn("operator", "secret"));
                // AccessLidar returns null for an empty name, which the remoter is expected to
                // report as DevNotExists.
                _remoter.DevInfo.Name = "";
                _remoter.EnableActive = true;
                WaitUntil(() => _remoter.CloudConnectingState == CloudConnectingStates.DevNotExists, "DevNotExists");
                _remoter.Deactive();

                _remoter.DevInfo.Name = "cloud-lidar-1";
                _remoter.EnableActive = true;
                // Unlike LAN, a cloud connection is expected to reach Online, together with Ok.
                WaitUntil(() => _remoter.CloudConnectingState == CloudConnectingStates.Ok
                    && _remoter.CoreConnectionState == CoreConnectionState.Online, "Ok and Online");
                Assert.Equal("cloud-lidar-1", _remoter.DevInfo.Name);
                Assert.Equal("WND3000", _remoter.DevInfo.Model);
                Assert.True(_remoter.StartAcq((int)_remoter.AvaliableDetectResolutions[0]));
                WaitUntil(() => { lock (bins) return bins.Count >= 1; }, "wind data");

                _remoter.EnableActive = false;
                // Switching a cloud connection off is expected to give Offline, not Disconnected,
                // and to bring the cloud state back to Idle.
                WaitUntil(() => _remoter.CoreConnectionState == CoreConnectionState.Offline
                    && _remoter.CloudConnectingState == CloudConnectingStates.Idle, "Offline and Idle");

                // Disposing a running cloud connection switches it off instead of waiting forever.
                _remoter.EnableActive = true;
                WaitUntil(() => _remoter.CoreConnectionState == CoreConnectionState.Online, "Online again");
                // Dispose runs on a task with a 15-second limit, so a hang fails the test instead
                // of blocking the whole run.
                Assert.True(System.Threading.Tasks.Task.Run(() => wan.Dispose()).Wait(TimeSpan.FromSeconds(15)), "Dispose hung");
                Assert.False(_remoter.EnableActive);
                Assert.Equal(CoreConnectionState.Offline, _remoter.CoreConnectionState);
            }
            finally
            {
                _remoter.RealtimeWindDataChanged -= onData;
                _remoter.Deactive();
            }
        }
    }
}
