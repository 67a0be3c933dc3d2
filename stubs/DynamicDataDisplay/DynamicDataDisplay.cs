// Stand-in for the DynamicDataDisplay charting library: a plotter that holds the children written
// inside it and draws no axes or graphs, a value range and the data sources.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Lays its children over one another; there is no view to fit.
    /// </summary>
    public class ChartPlotter : Grid
    {
        public void FitToView()
        {
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public class Range<T>
    {
        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; private set; }
        public T Max { get; private set; }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public interface IPointDataSource
    {
        IEnumerable<Point> Points { get; }
    }

    public class ObservableDataSource<T>
    {
        private readonly ObservableCollection<T> _collection = new ObservableCollection<T>();

        public ObservableCollection<T> Collection
        {
            get { return _collection; }
        }

        public void AppendMany(IEnumerable<T> items)
        {
            foreach (var item in items)
                _collection.Add(item);
        }
    }

    public static class DataSourceExtensions
    {
        public static IPointDataSource AsDataSource(this IEnumerable<Point> points)
        {
            return new EnumerablePointDataSource(new List<Point>(points));
        }

        private class EnumerablePointDataSource : IPointDataSource
        {
            public EnumerablePointDataSource(IEnumerable<Point> points)
            {
                Points = points;
            }

            public IEnumerable<Point> Points { get; private set; }
        }
    }
}
