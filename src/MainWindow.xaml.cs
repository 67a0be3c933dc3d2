/*
 * A WPF main window that connects to a remote wind measurement device through the shared
 * WNDRemoter singleton, using either a LAN or a WAN endpoint, and starts or stops acquisition
 * through routed commands. Each realtime sample from the singleton replaces the contents of the
 * realtime charts and is also added to an averaging window. When a sample arrives more than
 * _rtAvgInterval minutes after the window's first sample, the window's average is appended as one
 * time column to a marker chart and two heatmaps. Moving the vertical cursor on the averaged chart
 * picks a column and shows its height profile and an SNR-against-height line. BeginLoadingData,
 * AddDataToPlot and EndLoadingData bracket bulk loading, and the map source choice decides whether
 * GPS positions are converted to the offset projection before panning.
 */
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts.Markers;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Wind.Data;
using WNDMX;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WindRemoter.Properties;
using LidarWare.Controls.WPF;
using LidarWare.Tools;

namespace WindRemoter
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow :Window, IWindDataPresenter
	{
        /// <summary>
        /// Defaults to 15; StartAcquisitionExcuted passes it to StartAcq cast to int, which
        /// truncates toward zero, so 15.7 becomes 15.
        /// </summary>
        public static readonly DependencyProperty ResolutionProperty =
            DependencyProperty.Register("Resolution", typeof (float), typeof (MainWindow), new FrameworkPropertyMetadata(15f));

        /// <summary>
        /// 判断地图控件是否采火星投影（偏移）坐标系
        /// </summary>
        public bool UseMarsProjection
        {
            get { return (bool) GetValue(UseMarsProjectionProperty); }
            set { SetValue(UseMarsProjectionProperty, value); }
        }

        /// <summary>
        /// Set by _mapSource_SelectionChanged when the tile source changes and read by
        /// GPSLocateButton_Click to decide whether to convert coordinates.
        /// </summary>
        public static readonly DependencyProperty UseMarsProjectionProperty =
            DependencyProperty.Register("UseMarsProjection", typeof (bool), typeof (MainWindow), new PropertyMetadata(false));

        /// <summary>
        /// Holds only the latest realtime profile; it is cleared and refilled for every sample.
        /// </summary>
        private ObservableCollection<WindRawData> _dsWindSpeedDirection;
        /// <summary>
        /// Shown through its Collection by _verticalWindRTL, and also cleared per sample.
        /// </summary>
        private ObservableDataSource<PointWindData> _dsVerticalAirFlow;
        /// <summary>
        /// Accumulates every averaged column over time, one item per height, so many items share
        /// one AcquiredAt; the cursor search expects them in time order.
        /// </summary>
        private ObservableCollection<PointWindData> _windGraphDataSource;
        /// <summary>
        /// Holds the items of the single column picked by the vertical cursor, sorted by height.
        /// </summary>
        private ObservableCollection<PointWindData> _windProfileDataSource;
        
        /// <summary>
        /// Line of SNR against height for the picked column, added to _chartWindSNR in the
        /// constructor.
        /// </summary>
        private LineGraphEx _lineDetail;
        
        private RoutedUICommand _startAcquisition;
        [Category("Commands")]
        public RoutedUICommand StartAcquisition { get { return _startAcquisition; } }
        private RoutedUICommand _stopAcquisition;
        [Category("Commands")]
        public RoutedUICommand StopAcquisition { get { return _stopAcquisition; } }
        private MapStyle[] _avaliableMapStyles;
        [Category("Map")]
        public MapStyle[] MapStyles { get { return _avaliableMapStyles; } }
        private MapSource[] _avaliableMapSources;
        [Category("Map")]
        public MapSource[] MapSources { get { return _avaliableMapSources; } }

        /// <summary>
        /// Time of the first sample in the current averaging window; only meaningful while
        /// _avgDataCount is above zero.
        /// </summary>
        private DateTime _avg1stTime;
        /// <summary>
        /// Number of samples in the current window; zero means the window is empty and the next
        /// sample starts it.
        /// </summary>
        private int _avgDataCount;

        WindDataAvgGennerator _rtAvgGennerator;
        /// <summary>
        /// Length of the averaging window in minutes, compared against TimeSpan.TotalMinutes.
        /// </summary>
        double _rtAvgInterval = 2;
        
        /// <summary>
        /// Both endpoints are created once and swapped into WNDRemoter.Instance.EndPoint by the
        /// connect handlers.
        /// </summary>
        LANRemoter _lanRemoter;
        WANRemoter _wanRemoter;
        
		public MainWindow()
		{
            // The map choices are filled before InitializeComponent, whose combo boxes bind to them.
            _avaliableMapSources = (MapSource[])Enum.GetValues(typeof(MapSource));
            _avaliableMapStyles = (MapStyle[])Enum.GetValues(typeof(MapStyle));
            _startAcquisition = new RoutedUICommand("开始采集", "StartAcquisition", typeof(MainWindow));
            _stopAcquisition = new RoutedUICommand("停止采集", "StopAcquisition", typeof(MainWindow));
            _dsWindSpeedDirection = new ObservableCollection<WindRawData>();
            _dsVerticalAirFlow = new ObservableDataSource<PointWindData>();
            _windGraphDataSource = new ObservableCollection<PointWindData>();
            _windProfileDataSource = new ObservableCollection<PointWindData>();
            _rtAvgGennerator = new WindDataAvgGennerator();
            _lanRemoter = new LANRemoter();
            _wanRemoter = new WANRemoter();
			this.InitializeComponent();
		    map.Zoom(4);

            var assembly = Assembly.GetExecutingAssembly();
            // GetCustomAttribute returns null when the assembly has no AssemblyProduct attribute,
            // so this line requires that attribute to be present.
            tbxProductName.Text = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;
            tbxVersion.Text = assembly.GetName().Version.ToString();

            CommandBindings.Add(new CommandBinding(_startAcquisition, StartAcquisitionExcuted));
            CommandBindings.Add(new CommandBinding(_stopAcquisition, StopAcquisitionExcuted));
            // Hands the same command objects to _ctrl, so its controls raise commands handled by
            // the bindings above.
            _ctrl.StartAcquisition = _startAcquisition;
            _ctrl.StopAcquisition = _stopAcquisition;

            _chartWind.ItemsSource = _dsWindSpeedDirection;
            _verticalWindRTL.ItemsSource = _dsVerticalAirFlow.Collection;
            _windMarker.ItemsSource = _windGraphDataSource;
            // Both marker charts share one collection, so every column appears in both.
            _verticalWindMarker.ItemsSource = _windGraphDataSource;
            _windProfileHis.ItemsSource = _windProfileDataSource;
            // Both profile charts show the same picked column.
            _verticalWindHis.ItemsSource = _windProfileDataSource;
            _lineDetail = new LineGraphEx();
            _chartWindSNR.Children.Add(_lineDetail);
            // Every cursor move rebuilds the profile and SNR line for the column nearest the
            // cursor.
            _chartWindAvg.VerticalCursor.ValueChanged += VerticalCursor_ValueChanged;

            // Restores the last LAN address and cloud device name saved by the connect handlers.
            _terminalPanelLAN.HostURL = Settings.Default.TerminalAddress;
            _terminalPanelLAN.DoConnectDev += _terminalPanelLAN_DoConnectDev;
            _terminalPanelLAN.DisconnectDev += _terminalPanelLAN_DoDisconnectDev;
            _terminalPanelCloud.WDCName = Settings.Default.WDCName;
            _terminalPanelCloud.DoConnectDev += _terminalPanelCloud_DoConnectDev;
            _terminalPanelCloud.DisconnectDev += _terminalPanelCloud_DisconnectDev;

            // The handlers marshal through Dispatcher before touching any control.
            WNDRemoter.Instance.CoreConnectionStateChanged += Instance_CoreConnectionStateChanged;
            WNDRemoter.Instance.RealtimeWindDataChanged += Instance_RealtimeWindDataChanged;
		}

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            map.Zoom(4);
        }

        private void Instance_CoreConnectionStateChanged(object sender, CoreConnectionStateChangedEventArgs e)
        {
            // BeginInvoke queues the update without blocking the thread that raised the event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.NewState == CoreConnectionState.Disconnected)
                {
                    // A disconnect while EnableActive is still true changes nothing here; only
                    // once the user has deactivated is acquisition marked disabled and the WAN tab
                    // enabled again.
                    if (!WNDRemoter.Instance.EnableActive)
                    {
                        WNDRemoter.Instance.States.AcquisitionStatu = ItemStatu.Disabled;
                        tabItemWANEndpoint.IsEnabled = true;
                    }
                }
            }));
        }

        void _terminalPanelLAN_DoConnectDev(object sender, DoConnectDevEventArgs e)
        {
            // The endpoint and address are assigned before EnableActive is switched on.
            WNDRemoter.Instance.EndPoint = _lanRemoter;
            WNDRemoter.Instance.Address = e.DevConnectString;
            Settings.Default.TerminalAddress = WNDRemoter.Instance.Address;
            Settings.Default.Save();
            WNDRemoter.Instance.EnableActive = true;
            // The WAN tab stays disabled after a LAN disconnect and is re-enabled only by
            // Instance_CoreConnectionStateChanged once the core reports Disconnected.
            tabItemWANEndpoint.IsEnabled = false;
        }

        void _terminalPanelLAN_DoDisconnectDev(object sender, EventArgs e)
        {
            WNDRemoter.Instance.EnableActive = false;
        }

        void _terminalPanelCloud_DoConnectDev(object sender, RequestAccessDevEventArgs e)
        {
            WNDRemoter.Instance.EndPoint = _wanRemoter;
            // If login fails the user gets a setup dialog bound to the WAN proxy; cancelling it
            // returns without activating, while accepting it continues without calling Login again
            // here.
            if (_wanRemoter.Login()!=LoginResult.Sucessed)
            {
                 var dlg = new LoginSetupDlg();
                 dlg.Owner = this;
                 dlg.MXClient = _wanRemoter.Proxy;
                 if (dlg.ShowDialog()!=true)
                 {
                     return;
                 }
            }
            // The chosen device name is saved so the cloud panel is pre-filled next time.
            WNDRemoter.Instance.DevInfo.Name = e.DevName;
            Settings.Default.WDCName = WNDRemoter.Instance.DevInfo.Name;
            Settings.Default.Save();
            WNDRemoter.Instance.EnableActive = true;
            tabItemLANEndpoint.IsEnabled = false;
        }
        void _terminalPanelCloud_DisconnectDev(object sender, EventArgs e)
        {
            WNDRemoter.Instance.EnableActive = false;
            // Unlike the LAN path, the other tab is re-enabled at once, without waiting for a
            // state change.
            tabItemLANEndpoint.IsEnabled = true;
        }

        private void VerticalCursor_ValueChanged(object sender, CursorValueChangedEventArgs e)
        {
            // With no columns there is nothing to pick, and the old profile is left as it was.
            if (_windGraphDataSource == null || _windGraphDataSource.Count == 0) return;
            _windProfileDataSource.Clear();
            double indexValue=double.NaN;
            // Cursor positions are clamped to the first or last column; otherwise the first column
            // strictly after the cursor is chosen. With columns at 10, 20 and 30, a cursor at 5
            // picks 10, at 15 picks 20, at 20 picks 30, and at 35 picks 30.
            if (e.Value <= _windGraphDataSource[0].AcquiredAt.ToPlotValue())
            {
                indexValue = _windGraphDataSource[0].AcquiredAt.ToPlotValue();
            }
            else if (e.Value >= _windGraphDataSource[_windGraphDataSource.Count - 1].AcquiredAt.ToPlotValue())
            {
                indexValue = _windGraphDataSource[_windGraphDataSource.Count - 1].AcquiredAt.ToPlotValue();
            }
            else
            {
                for (int i = 0; i < _windGraphDataSource.Count; i++)
                {
                    var curVal = _windGraphDataSource[i].AcquiredAt.ToPlotValue();
                    if (curVal > e.Value)
                    {
                        indexValue = curVal;
                        break;
                    }
                }
            }
            if (!double.IsNaN(indexValue))
            {
                // Exact equality works because indexValue came from the same AcquiredAt through the
                // same ToPlotValue conversion. Sorting by height makes the profile run bottom to top.
                foreach (var wd in _windGraphDataSource.Where(d => d.AcquiredAt.ToPlotValue() == indexValue).OrderBy(d=>d.Height))
                    _windProfileDataSource.Add(wd);

                _chartWindSync.FitToView();

                // Each point puts SNR on X and height on Y, so the line runs up through the
                // heights in the sorted order.
                var points = new Point[_windProfileDataSource.Count];
                for (int i = 0; i < _windProfileDataSource.Count; i++)
                {
                    points[i] = new Point(_windProfileDataSource[i].WindSNR, _windProfileDataSource[i].Height);
                }
                _lineDetail.DataSource = points.AsDataSource();
                _chartWindSNR.FitToView();
            }
        }

        private void _mapStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((MapTileLayer) map.Layers["mapLayer"]).MapStyle = (MapStyle) _mapStyle.SelectedItem;
        }

        private void _mapSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((MapTileLayer) map.Layers["mapLayer"]).MapSource = (MapSource)_mapSource.SelectedItem;
            // Only BingMap switches the offset projection on; any other enum value not listed
            // leaves UseMarsProjection unchanged.
            switch ((MapSource) _mapSource.SelectedValue)
            {
                case MapSource.BingMap:
                    UseMarsProjection = true;
                    break;
                case MapSource.TianDi:
                    UseMarsProjection = false;
                    break;
                case MapSource.OpenStreet:
                    UseMarsProjection = false;
                    break;
            }
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing the window switches the remote connection off.
            WNDRemoter.Instance.EnableActive = false;
        }

        void _connPanel_RequestChangedHost(object sender, RequestChangeHostEventArgs e)
        {
            // The host panel either sets a new address and activates, or deactivates without
            // changing the address.
            if (e.ActiveRemoter)
            {
                WNDRemoter.Instance.Address = e.HostURL;
                WNDRemoter.Instance.EnableActive = true;
            }
            else
            {
                WNDRemoter.Instance.Deactive();
            }
        }
        
        private void StartAcquisitionExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Resolution is stored on the singleton before acquisition starts with its truncated
            // integer value.
            WNDRemoter.Instance.Resolution = Resolution;
            WNDRemoter.Instance.StartAcq((int)Resolution);
        }
        private void StopAcquisitionExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            WNDRemoter.Instance.StopAcq();
        }

        private void Instance_RealtimeWindDataChanged(object sender, RealtimeWindDataChangedEventArgs e)
        {
            // The conversion runs on the raising thread; Invoke then blocks that thread until the
            // UI update below finishes.
            var rawDatas = WindDataHelper.ToWindRawDataArray(e.NewWindData.Data);

            Dispatcher.Invoke(new Action(() =>
            {
                _rtDataTime.Text = e.NewWindData.AcquiredTime.ToString("F");
                _rtVDataTime.Text = e.NewWindData.AcquiredTime.ToString("F");
                // Clearing first makes the realtime charts show only this sample, never a mix with
                // the previous one.
                _dsWindSpeedDirection.Clear();
                _dsVerticalAirFlow.Collection.Clear();
                
                foreach (var rawData in rawDatas)
                {
                    _dsWindSpeedDirection.Add(rawData);
                }
                
                _dsVerticalAirFlow.AppendMany(PointWindDataHelper.ToPointWindData(rawDatas));

                // Runs on the UI thread, so the averaging state is only touched there.
                ProgressAvgData(e.NewWindData);

                _plotRTWind.FitToView();
                _chartVFlow.FitToView();
            }));     
        }

        private void ProgressAvgData(WindDataBin dt)
        {
            // The sample that closes a window is not part of that window's average. With a
            // 2-minute interval and samples at 10:00, 10:01 and 10:02:30, the third sample is 2.5
            // minutes after the first, so the 10:00 and 10:01 samples are averaged and stamped
            // 10:00, and 10:02:30 starts the next window; a sample at exactly 10:02 would have
            // joined the current window.
            if (_avgDataCount != 0 && (dt.AcquiredTime - _avg1stTime).TotalMinutes > _rtAvgInterval)
            {
                var data = _rtAvgGennerator.Generate(_avg1stTime);
                AddDataToPlot(data);
                _avgDataCount = 0;
                _rtAvgGennerator.ClearToCaculating();
            }
            if (_avgDataCount == 0)
                _avg1stTime = dt.AcquiredTime;
            _rtAvgGennerator.Add(dt);
            _avgDataCount ++;
        }

        public void SetAverageDataType(PresenterType presenterType)
        {
            // Discards the partly filled window, so the next sample starts a fresh one.
            _rtAvgGennerator.ClearToCaculating();
            _avgDataCount = 0;
        }

        public void BeginLoadingData()
        {
            // Detaching the marker sources and suspending the heatmaps keeps each added column
            // from redrawing; this must be paired with EndLoadingData.
            _windGraphDataSource.Clear();
            _heatMap.DataSource.Clear();
            _heatMapVertical.DataSource.Clear();
            _windMarker.ItemsSource = null;
            _verticalWindMarker.ItemsSource = null;

            _heatMap.DataSource.SuspendUpdate();
            _heatMapVertical.DataSource.SuspendUpdate();
        }

        public void AddDataToPlot(PointWindData[] datas)
        {
            // The column goes into _windGraphDataSource first, so the cursor moved by
            // AddWindDataToHeatmap finds it there.
            AddWindDataToMarkerChart(datas);
            // Requires datas to be non-empty, because AddWindDataToHeatmap reads datas[0].
            AddWindDataToHeatmap(datas);
            AddVerticalWindDataToHeatmap(datas);
            _chartWindAvg.FitToView();
        }

        public void AddDataToPlot(WindData wdData)
        {
            // Every height in the profile takes the profile's acquisition time, and Range becomes
            // Height.
            var windDataSet = wdData.Datas.Select(wd => new PointWindData()
            {
                AcquiredAt = wdData.AcquiredTime,
                Height = wd.Range,
                WindDirection = wd.WindDirection,
                WindSpeed = wd.WindSpeed,
                VerticalWindSpeed = wd.VerticalAirFlow,
            });
            AddDataToPlot(windDataSet.ToArray());
        }

        public void EndLoadingData()
        {
            // Resuming and reattaching the sources lets the charts take in everything loaded since
            // BeginLoadingData at once.
            _heatMap.DataSource.ResumeUpdate();
            _heatMapVertical.DataSource.ResumeUpdate();

            _windMarker.ItemsSource = _windGraphDataSource;
            _verticalWindMarker.ItemsSource = _windGraphDataSource;
        }

        /// <summary>
        /// 数据写入到Heatmap中
        /// </summary>
        /// <param name="datas"></param>
        private void AddWindDataToHeatmap(PointWindData[] datas)
        {
            // One column per call: X is the time as a plot value, Y the height, and the colour
            // value the horizontal wind speed.
            var gc = new GridColumn<double>();
            gc.Points = new Point[datas.Length];
            gc.Values = new double[datas.Length];
            for (int i = 0; i < datas.Length; i++)
            {
                gc.Values[i] = datas[i].WindSpeed;//填充颜色数据
                gc.Points[i] = new Point(datas[i].AcquiredAt.ToPlotValue(), datas[i].Height);//填充X,Y坐标数据
            }
            _heatMap.DataSource.AddColumn(gc);

            // The first item's time stands for the whole column, since all items in one column
            // share AcquiredAt.
            _chartWindAvg.VerticalCursor.Value = datas[0].AcquiredAt.ToPlotValue();
        }

        /// <summary>
        /// 垂直方向数据写入到Heatmap中
        /// </summary>
        /// <param name="datas"></param>
        private void AddVerticalWindDataToHeatmap(PointWindData[] datas)
        {
            // Same layout as the wind speed heatmap, but colour comes from the vertical wind speed
            // and the cursor is not moved.
            var gcV = new GridColumn<double>();
            gcV.Points = new Point[datas.Length];
            gcV.Values = new double[datas.Length];
            for (int i = 0; i < datas.Length; i++)
            {
                gcV.Values[i] = datas[i].VerticalWindSpeed;//填充颜色数据
                gcV.Points[i] = new Point(datas[i].AcquiredAt.ToPlotValue(), datas[i].Height);//填充X,Y坐标数据
            }
            _heatMapVertical.DataSource.AddColumn(gcV);
        }

        /// <summary>
        /// 数据添加到柱状图
        /// </summary>
        /// <param name="datas"></param>
        private void AddWindDataToMarkerChart(PointWindData[] datas)
        {
            // Appending in arrival order keeps the collection sorted by time, which the cursor
            // search relies on.
            for (int i = 0; i < datas.Length; i++) 
                _windGraphDataSource.Add(datas[i]);
        }

        /// <summary>
        /// Hidden keeps the chart's layout space, unlike Collapsed.
        /// </summary>
        private void _cbxShowWindLevels_Checked(object sender, RoutedEventArgs e) { _windMarker.Visibility = Visibility.Visible; }
        private void _cbxShowWindLevels_Unchecked(object sender, RoutedEventArgs e) { _windMarker.Visibility = Visibility.Hidden; }
        private void _cbxShowVerticalSpeedMap_Checked(object sender, RoutedEventArgs e) { _verticalWindMarker.Visibility = Visibility.Visible; }
        private void _cbxShowVerticalSpeedMap_Unchecked(object sender, RoutedEventArgs e) { _verticalWindMarker.Visibility = Visibility.Hidden; }

        private void _cbxShowWindHeatmap_Checked(object sender, RoutedEventArgs e) { _heatMap.Visibility = Visibility.Visible; }
        private void _cbxShowWindHeatmap_Unchecked(object sender, RoutedEventArgs e) { _heatMap.Visibility = Visibility.Hidden; }
        private void _cbxShowVerticalWindHeatmap_Checked(object sender, RoutedEventArgs e) { _heatMapVertical.Visibility = Visibility.Visible; }
        private void _cbxShowVerticalWindHeatmap_Unchecked(object sender, RoutedEventArgs e) { _heatMapVertical.Visibility = Visibility.Hidden; }
        
        [Category("Operation")]
        public float Resolution
        {
            get { return (float)GetValue(ResolutionProperty); }
            set { SetValue(ResolutionProperty, value); }
        }

        private void GPSLocateButton_Click(object sender, RoutedEventArgs e)
        {
            // Without a known device location the button does nothing.
            if (WNDRemoter.Instance.States.Location != null)
            {
                var wm = new ESRI.ArcGIS.Client.Projection.WebMercator();
                ESRI.ArcGIS.Client.Geometry.MapPoint wgPoint = null;
                // When the map uses the offset projection, the GPS position is converted to it
                // first; either way the point is then projected to Web Mercator before panning.
                if (UseMarsProjection)
                {
                    var marsPoint = GPSToMars.ToMars(WNDRemoter.Instance.States.Location);
                    wgPoint = new ESRI.ArcGIS.Client.Geometry.MapPoint(marsPoint.Longitude,marsPoint.Latitude);
                }
                else
                {
                   wgPoint = new ESRI.ArcGIS.Client.Geometry.MapPoint(WNDRemoter.Instance.States.Location.Longitude, WNDRemoter.Instance.States.Location.Latitude);
                }
                var webPoint = wm.FromGeographic(wgPoint);
                map.PanTo(webPoint);
            }
        }
    }
}
