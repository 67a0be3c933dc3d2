// Stand-in for the LidarWare WPF controls: an edit box, the palette, a plotter with a vertical
// cursor, a heatmap that keeps its columns and a line graph; the charts draw nothing.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace LidarWare.Controls.WPF
{
    /// <summary>
    /// A text box that is read-only while it is not editing.
    /// </summary>
    public class EditBox : TextBox
    {
        public string TextValue
        {
            get { return Text; }
            set { Text = value; }
        }

        public bool IsEditing
        {
            get { return !IsReadOnly; }
            set { IsReadOnly = !value; }
        }
    }

    public interface IRangePalette
    {
        Color GetColorByRange(double value);
    }

    public class PalettePanel : Control
    {
    }

    public class Plotter2DEx : ChartPlotter
    {
        private readonly VerticalCursorLine _verticalCursor = new VerticalCursorLine();

        public VerticalCursorLine VerticalCursor
        {
            get { return _verticalCursor; }
        }
    }

    /// <summary>
    /// A vertical line across the plot at X = Value.
    /// </summary>
    public class VerticalCursorLine
    {
        private double _value = double.NaN;

        public event EventHandler<CursorValueChangedEventArgs> ValueChanged;

        public double Value
        {
            get { return _value; }
            set
            {
                if (_value.Equals(value))
                    return;
                _value = value;
                if (null != ValueChanged)
                    ValueChanged(this, new CursorValueChangedEventArgs() { Value = value });
            }
        }
    }

    public class CursorValueChangedEventArgs : EventArgs
    {
        public double Value { get; set; }
    }

    public class Heatmap : Control
    {
        private readonly HeatmapDataSource _dataSource = new HeatmapDataSource();

        public HeatmapDataSource DataSource
        {
            get { return _dataSource; }
        }
    }

    /// <summary>
    /// The columns of a heatmap.
    /// </summary>
    public class HeatmapDataSource
    {
        private readonly List<GridColumn<double>> _columns = new List<GridColumn<double>>();

        public void AddColumn(GridColumn<double> column)
        {
            _columns.Add(column);
        }

        public void Clear()
        {
            _columns.Clear();
        }

        /// <summary>
        /// Nothing is drawn here, so there is no redraw to hold back.
        /// </summary>
        public void SuspendUpdate()
        {
        }

        public void ResumeUpdate()
        {
        }
    }

    /// <summary>
    /// One column of a heatmap: a value at each point.
    /// </summary>
    public class GridColumn<T>
    {
        public Point[] Points { get; set; }
        public T[] Values { get; set; }
    }

    public class LineGraphEx : Control
    {
        public IPointDataSource DataSource { get; set; }
    }

    public static class DateTimePlotHelper
    {
        /// <summary>
        /// The instant as a number of days, for a plot's time axis.
        /// </summary>
        public static double ToPlotValue(this DateTime dateTime)
        {
            return dateTime.Ticks / (double)TimeSpan.TicksPerDay;
        }
    }
}
